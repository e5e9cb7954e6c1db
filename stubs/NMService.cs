// Stand-in for NMService, the privileged local Windows service that the agent reaches over
// WCF net.tcp. Only the operations the agent calls; the registry through Microsoft.Win32.Registry.
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.ServiceModel;

namespace Stubs
{
    [ServiceContract(Name = "INMService", Namespace = "http://tempuri.org/")]
    public interface INMService
    {
        [OperationContract] bool IsAlive();
        [OperationContract] string GetRegistry(string key, string targetKey, string targetValue);
        [OperationContract] bool SetRegistry(string rootKey, string targetKey, string targetValue, object data, string valueKind);
        [OperationContract] bool KillProcess(string process_name);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class NMService : INMService
    {
        public static ServiceHost Open()
        {
            ServiceHost host = new ServiceHost(new NMService());
            host.AddServiceEndpoint(typeof(INMService), new NetTcpBinding(), "net.tcp://localhost:18094/NMService");
            host.Open();
            return host;
        }

        private static RegistryKey Hive(string name)
        {
            return RegistryKey.OpenBaseKey((RegistryHive)Enum.Parse(typeof(RegistryHive), name), RegistryView.Default);
        }

        public bool IsAlive()
        {
            return true;
        }

        public string GetRegistry(string key, string targetKey, string targetValue)
        {
            using (RegistryKey registryKey = Hive(key).OpenSubKey(targetKey))
            {
                return registryKey?.GetValue(targetValue)?.ToString() ?? string.Empty;
            }
        }

        public bool SetRegistry(string rootKey, string targetKey, string targetValue, object data, string valueKind)
        {
            using (RegistryKey registryKey = Hive(rootKey).CreateSubKey(targetKey))
            {
                registryKey.SetValue(targetValue, data, (RegistryValueKind)Enum.Parse(typeof(RegistryValueKind), valueKind));
                return true;
            }
        }

        public bool KillProcess(string process_name)
        {
            foreach (Process process in Process.GetProcessesByName(process_name))
            {
                process.Kill();
            }
            return true;
        }
    }
}
