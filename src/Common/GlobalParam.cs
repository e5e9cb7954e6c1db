/*
 * Holds agent-wide state in one static instance: identity strings, the cipher key, user info, a
 * sleep signal and the registry path used by CommonHelper. Its service property hands out a
 * connection to the local NMService endpoint, reusing the current client while it answers IsAlive
 * and replacing it otherwise.
 */
using SAMQ2.Agent.NMService;
using System;
using System.ServiceModel;
using System.Threading;

namespace SAMQ2.Agent.Common
{
    public class GlobalParam
    {
        /// <summary>
        /// Created once at type initialization; all callers share this instance and its fields.
        /// </summary>
        public static GlobalParam shared = new GlobalParam();
        public bool isFinish = false;

        //global param
        public AgentContext agentContext;

        //service
        private NMServiceClient m_service = null;
        /// <summary>
        /// Each access makes up to five rounds. A round returns the open client if IsAlive
        /// succeeds; otherwise it aborts that client, builds a new one and opens it, sleeping 500
        /// ms after a failed open. The result is null when no round gets a live reply.
        /// </summary>
        public NMServiceClient service
        {
            get
            {
                for(int i = 0; i < 5; ++i)
                {
                    if(m_service != null && m_service.State == CommunicationState.Opened)
                    {
                        try
                        {
                            if (m_service.IsAlive()) return m_service;
                        }
                        catch(Exception)
                        {
                        }
                    }

                    try
                    {
                        var netTcp = new NetTcpBinding();
                        // Send and open timeouts are 10 days each. Received messages and reader
                        // quotas are capped at 10000, so larger replies are rejected.
                        netTcp.SendTimeout = new TimeSpan(10, 0, 0, 0, 0);
                        netTcp.OpenTimeout = new TimeSpan(10, 0, 0, 0, 0);
                        netTcp.MaxReceivedMessageSize = 10000;
                        netTcp.ReaderQuotas.MaxStringContentLength = 10000;
                        netTcp.ReaderQuotas.MaxDepth = 10000;
                        netTcp.ReaderQuotas.MaxArrayLength = 10000;

                        EndpointAddress ep = new EndpointAddress("net.tcp://localhost:18094/NMService");
                        // Aborting first releases a faulted or stale channel before it is
                        // replaced.
                        m_service?.Abort();
                        m_service = new NMServiceClient(netTcp, ep);
                        m_service.Open();
                    }
                    catch (Exception) { Thread.Sleep(500); }
                }
                return null;
            }
        }

        // Agent Info
        public string agent_name = "SAMQ2";
        public string agent_file_name = "SAMQ2.Agent.exe";
        /// <summary>
        /// When passed to Encrypt2 or Decrypt2, its UTF-8 bytes become the AES key, so it must be
        /// 16, 24 or 32 bytes long.
        /// </summary>
        public string agent_cipher_key = "CHANGE_ME_32_BYTE_AES_KEY_000000";

        // User Info  
        public UserInfo userInfo = new UserInfo();

        // Timer
        public ManualResetEvent sleepSignal = new ManualResetEvent(false);

        /// <summary>
        /// Subkey under LocalMachine used by GetRegistry, SetRegistry and DeleteRegistry.
        /// </summary>
        public string registry_key = @"SOFTWARE\BelviVo\SAMQ2.Agent";
    }


}
