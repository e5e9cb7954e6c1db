namespace SAMQ2.Agent.NMService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class NMServiceClient : System.ServiceModel.ClientBase<SAMQ2.Agent.NMService.INMService>, SAMQ2.Agent.NMService.INMService {
        
        public NMServiceClient() {
        }
        
        public NMServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public NMServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public NMServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public NMServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public bool KillProcess(string process_name) {
            return base.Channel.KillProcess(process_name);
        }
        
        public System.Threading.Tasks.Task<bool> KillProcessAsync(string process_name) {
            return base.Channel.KillProcessAsync(process_name);
        }
        
        public string DownloadFile(string target_url, string target_dir_path) {
            return base.Channel.DownloadFile(target_url, target_dir_path);
        }
        
        public System.Threading.Tasks.Task<string> DownloadFileAsync(string target_url, string target_dir_path) {
            return base.Channel.DownloadFileAsync(target_url, target_dir_path);
        }
        
        public string CreateZip(string file_path, string zip_path) {
            return base.Channel.CreateZip(file_path, zip_path);
        }
        
        public System.Threading.Tasks.Task<string> CreateZipAsync(string file_path, string zip_path) {
            return base.Channel.CreateZipAsync(file_path, zip_path);
        }
        
        public string ExtractZip(string source_file_path, string destination_dir_path) {
            return base.Channel.ExtractZip(source_file_path, destination_dir_path);
        }
        
        public System.Threading.Tasks.Task<string> ExtractZipAsync(string source_file_path, string destination_dir_path) {
            return base.Channel.ExtractZipAsync(source_file_path, destination_dir_path);
        }
        
        public bool IsAlive() {
            return base.Channel.IsAlive();
        }
        
        public System.Threading.Tasks.Task<bool> IsAliveAsync() {
            return base.Channel.IsAliveAsync();
        }
        
        public bool SetRegistry(string rootKey, string targetKey, string targetValue, object data, string valueKind) {
            return base.Channel.SetRegistry(rootKey, targetKey, targetValue, data, valueKind);
        }
        
        public System.Threading.Tasks.Task<bool> SetRegistryAsync(string rootKey, string targetKey, string targetValue, object data, string valueKind) {
            return base.Channel.SetRegistryAsync(rootKey, targetKey, targetValue, data, valueKind);
        }
        
        public string GetRegistryWithWritable(string key, string targetKey, string targetValue, bool writable) {
            return base.Channel.GetRegistryWithWritable(key, targetKey, targetValue, writable);
        }
        
        public System.Threading.Tasks.Task<string> GetRegistryWithWritableAsync(string key, string targetKey, string targetValue, bool writable) {
            return base.Channel.GetRegistryWithWritableAsync(key, targetKey, targetValue, writable);
        }
        
        public string GetRegistry(string key, string targetKey, string targetValue) {
            return base.Channel.GetRegistry(key, targetKey, targetValue);
        }
        
        public System.Threading.Tasks.Task<string> GetRegistryAsync(string key, string targetKey, string targetValue) {
            return base.Channel.GetRegistryAsync(key, targetKey, targetValue);
        }
        
        public bool DeleteRegistry(string rootKey, string targetKey, string targetValue) {
            return base.Channel.DeleteRegistry(rootKey, targetKey, targetValue);
        }
        
        public System.Threading.Tasks.Task<bool> DeleteRegistryAsync(string rootKey, string targetKey, string targetValue) {
            return base.Channel.DeleteRegistryAsync(rootKey, targetKey, targetValue);
        }
        
        public string ProcessStart(string process_name, string file_path, string args) {
            return base.Channel.ProcessStart(process_name, file_path, args);
        }
        
        public System.Threading.Tasks.Task<string> ProcessStartAsync(string process_name, string file_path, string args) {
            return base.Channel.ProcessStartAsync(process_name, file_path, args);
        }
        
        public string ProcessStartAsCurrentUser(string process_name, string file_path, string args) {
            return base.Channel.ProcessStartAsCurrentUser(process_name, file_path, args);
        }
        
        public System.Threading.Tasks.Task<string> ProcessStartAsCurrentUserAsync(string process_name, string file_path, string args) {
            return base.Channel.ProcessStartAsCurrentUserAsync(process_name, file_path, args);
        }
        
        public string MoveFile(string source_file_path, string destination_dir_path) {
            return base.Channel.MoveFile(source_file_path, destination_dir_path);
        }
        
        public System.Threading.Tasks.Task<string> MoveFileAsync(string source_file_path, string destination_dir_path) {
            return base.Channel.MoveFileAsync(source_file_path, destination_dir_path);
        }
        
        public string DeleteFile(string file_path) {
            return base.Channel.DeleteFile(file_path);
        }
        
        public System.Threading.Tasks.Task<string> DeleteFileAsync(string file_path) {
            return base.Channel.DeleteFileAsync(file_path);
        }
        
        public string RenameFile(string source_file_path, string destination_dir_path) {
            return base.Channel.RenameFile(source_file_path, destination_dir_path);
        }
        
        public System.Threading.Tasks.Task<string> RenameFileAsync(string source_file_path, string destination_dir_path) {
            return base.Channel.RenameFileAsync(source_file_path, destination_dir_path);
        }
        
        public string ServiceStart(string service_name) {
            return base.Channel.ServiceStart(service_name);
        }
        
        public System.Threading.Tasks.Task<string> ServiceStartAsync(string service_name) {
            return base.Channel.ServiceStartAsync(service_name);
        }
        
        public string ServiceStop(string service_name) {
            return base.Channel.ServiceStop(service_name);
        }
        
        public System.Threading.Tasks.Task<string> ServiceStopAsync(string service_name) {
            return base.Channel.ServiceStopAsync(service_name);
        }
        
        public string AddFirewallOutboundRule(string rule_name, string block_ip_list) {
            return base.Channel.AddFirewallOutboundRule(rule_name, block_ip_list);
        }
        
        public System.Threading.Tasks.Task<string> AddFirewallOutboundRuleAsync(string rule_name, string block_ip_list) {
            return base.Channel.AddFirewallOutboundRuleAsync(rule_name, block_ip_list);
        }
    }
}
