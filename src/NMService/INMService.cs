namespace SAMQ2.Agent.NMService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="NMService.INMService")]
    public interface INMService
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/KillProcess", ReplyAction="http://tempuri.org/INMService/KillProcessResponse")]
        bool KillProcess(string process_name);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/KillProcess", ReplyAction="http://tempuri.org/INMService/KillProcessResponse")]
        System.Threading.Tasks.Task<bool> KillProcessAsync(string process_name);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/DownloadFile", ReplyAction="http://tempuri.org/INMService/DownloadFileResponse")]
        string DownloadFile(string target_url, string target_dir_path);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/DownloadFile", ReplyAction="http://tempuri.org/INMService/DownloadFileResponse")]
        System.Threading.Tasks.Task<string> DownloadFileAsync(string target_url, string target_dir_path);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/CreateZip", ReplyAction="http://tempuri.org/INMService/CreateZipResponse")]
        string CreateZip(string file_path, string zip_path);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/CreateZip", ReplyAction="http://tempuri.org/INMService/CreateZipResponse")]
        System.Threading.Tasks.Task<string> CreateZipAsync(string file_path, string zip_path);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/ExtractZip", ReplyAction="http://tempuri.org/INMService/ExtractZipResponse")]
        string ExtractZip(string source_file_path, string destination_dir_path);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/ExtractZip", ReplyAction="http://tempuri.org/INMService/ExtractZipResponse")]
        System.Threading.Tasks.Task<string> ExtractZipAsync(string source_file_path, string destination_dir_path);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/IsAlive", ReplyAction="http://tempuri.org/INMService/IsAliveResponse")]
        bool IsAlive();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/IsAlive", ReplyAction="http://tempuri.org/INMService/IsAliveResponse")]
        System.Threading.Tasks.Task<bool> IsAliveAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/SetRegistry", ReplyAction="http://tempuri.org/INMService/SetRegistryResponse")]
        bool SetRegistry(string rootKey, string targetKey, string targetValue, object data, string valueKind);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/SetRegistry", ReplyAction="http://tempuri.org/INMService/SetRegistryResponse")]
        System.Threading.Tasks.Task<bool> SetRegistryAsync(string rootKey, string targetKey, string targetValue, object data, string valueKind);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/GetRegistryWithWritable", ReplyAction="http://tempuri.org/INMService/GetRegistryWithWritableResponse")]
        string GetRegistryWithWritable(string key, string targetKey, string targetValue, bool writable);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/GetRegistryWithWritable", ReplyAction="http://tempuri.org/INMService/GetRegistryWithWritableResponse")]
        System.Threading.Tasks.Task<string> GetRegistryWithWritableAsync(string key, string targetKey, string targetValue, bool writable);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/GetRegistry", ReplyAction="http://tempuri.org/INMService/GetRegistryResponse")]
        string GetRegistry(string key, string targetKey, string targetValue);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/GetRegistry", ReplyAction="http://tempuri.org/INMService/GetRegistryResponse")]
        System.Threading.Tasks.Task<string> GetRegistryAsync(string key, string targetKey, string targetValue);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/DeleteRegistry", ReplyAction="http://tempuri.org/INMService/DeleteRegistryResponse")]
        bool DeleteRegistry(string rootKey, string targetKey, string targetValue);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/DeleteRegistry", ReplyAction="http://tempuri.org/INMService/DeleteRegistryResponse")]
        System.Threading.Tasks.Task<bool> DeleteRegistryAsync(string rootKey, string targetKey, string targetValue);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/ProcessStart", ReplyAction="http://tempuri.org/INMService/ProcessStartResponse")]
        string ProcessStart(string process_name, string file_path, string args);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/ProcessStart", ReplyAction="http://tempuri.org/INMService/ProcessStartResponse")]
        System.Threading.Tasks.Task<string> ProcessStartAsync(string process_name, string file_path, string args);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/ProcessStartAsCurrentUser", ReplyAction="http://tempuri.org/INMService/ProcessStartAsCurrentUserResponse")]
        string ProcessStartAsCurrentUser(string process_name, string file_path, string args);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/ProcessStartAsCurrentUser", ReplyAction="http://tempuri.org/INMService/ProcessStartAsCurrentUserResponse")]
        System.Threading.Tasks.Task<string> ProcessStartAsCurrentUserAsync(string process_name, string file_path, string args);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/MoveFile", ReplyAction="http://tempuri.org/INMService/MoveFileResponse")]
        string MoveFile(string source_file_path, string destination_dir_path);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/MoveFile", ReplyAction="http://tempuri.org/INMService/MoveFileResponse")]
        System.Threading.Tasks.Task<string> MoveFileAsync(string source_file_path, string destination_dir_path);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/DeleteFile", ReplyAction="http://tempuri.org/INMService/DeleteFileResponse")]
        string DeleteFile(string file_path);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/DeleteFile", ReplyAction="http://tempuri.org/INMService/DeleteFileResponse")]
        System.Threading.Tasks.Task<string> DeleteFileAsync(string file_path);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/RenameFile", ReplyAction="http://tempuri.org/INMService/RenameFileResponse")]
        string RenameFile(string source_file_path, string destination_dir_path);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/RenameFile", ReplyAction="http://tempuri.org/INMService/RenameFileResponse")]
        System.Threading.Tasks.Task<string> RenameFileAsync(string source_file_path, string destination_dir_path);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/ServiceStart", ReplyAction="http://tempuri.org/INMService/ServiceStartResponse")]
        string ServiceStart(string service_name);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/ServiceStart", ReplyAction="http://tempuri.org/INMService/ServiceStartResponse")]
        System.Threading.Tasks.Task<string> ServiceStartAsync(string service_name);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/ServiceStop", ReplyAction="http://tempuri.org/INMService/ServiceStopResponse")]
        string ServiceStop(string service_name);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/ServiceStop", ReplyAction="http://tempuri.org/INMService/ServiceStopResponse")]
        System.Threading.Tasks.Task<string> ServiceStopAsync(string service_name);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/AddFirewallOutboundRule", ReplyAction="http://tempuri.org/INMService/AddFirewallOutboundRuleResponse")]
        string AddFirewallOutboundRule(string rule_name, string block_ip_list);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INMService/AddFirewallOutboundRule", ReplyAction="http://tempuri.org/INMService/AddFirewallOutboundRuleResponse")]
        System.Threading.Tasks.Task<string> AddFirewallOutboundRuleAsync(string rule_name, string block_ip_list);
    }
}
