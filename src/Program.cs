/*
 * Entry point with two modes. With -nmuninstall as the first argument, it tells the server to
 * delete this agent using the registry IDs and exits without UI. Otherwise it runs the tray agent
 * and allows only one instance through a named mutex.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SAMQ2.Agent.Common;

namespace SAMQ2.Agent
{
    internal static class Program
    {
        public static Mutex mutex;

        [STAThread]
        private static void Main(string[] args)
        {
            if (args.Length != 0 && args[0] == "-nmuninstall")
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                dictionary["url"] = $"{ConfigurationManager.AppSettings["server_url"]}/handler.aspx";
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append("cmd=DeleteAgent");
                // The reply is not checked, and the process ends after this request whatever the
                // result.
                stringBuilder.Append("&company_no=" + CommonHelper.GetRegistry("company_no"));
                stringBuilder.Append("&computer_no=" + CommonHelper.GetRegistry("computer_no"));
                stringBuilder.Append("&user_no=" + CommonHelper.GetRegistry("user_no"));
                dictionary["postData"] = stringBuilder.ToString();
                CommonHelper.RequestWebPage(dictionary);
            }
            else
            {
                bool createdNew;
                // Only the process that creates the mutex named SAMQ2.Agent starts the UI, and a
                // second instance finds it existing and exits at once. The using block keeps it
                // alive until Application.Run returns.
                using (mutex = new Mutex(initiallyOwned: false, "SAMQ2.Agent", out createdNew))
                {
                    if (createdNew)
                    {
                        Application.EnableVisualStyles();
                        Application.SetCompatibleTextRenderingDefault(defaultValue: false);
                        Application.Run(new AgentContext(new Main()));
                    }
                }
            }
        }
    }
}
