/*
 * Polls the server for the user's info on a background thread until Stop is called or the server
 * rejects the user. Each round goes offline on an empty reply, resets the login and ends the loop
 * on a nonzero code, or else stores the reply and goes online; an exception is reported and the
 * loop carries on. Between rounds the thread waits heartbeat_interval on the shared sleepSignal,
 * which Stop sets so that the wait ends at once and the loop sees isFinish.
 */
using Newtonsoft.Json.Linq;
using NLog;
using SAMQ2.Agent.Common;
using System;
using System.Threading;

namespace SAMQ2.Agent
{
    public class Worker
    {
        public static Worker shared = new Worker();

        public void Start()
        {
            GlobalParam.shared.isFinish = false;
            new Thread(Run) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            GlobalParam.shared.isFinish = true;
            GlobalParam.shared.sleepSignal.Set();
        }

        private void Run()
        {
            GlobalParam param = GlobalParam.shared;
            while (!param.isFinish)
            {
                try
                {
                    LogManager.GetCurrentClassLogger().Trace("서버 조회");
                    string reply = param.agentContext.RequestUserInfo();
                    if (string.IsNullOrEmpty(reply))
                    {
                        param.agentContext.SetOfflineMode();
                    }
                    else
                    {
                        JObject jObject = JObject.Parse(reply);
                        if (jObject["code"].Value<int>() != 0)
                        {
                            param.agentContext.ResetLogin();
                            return;
                        }
                        param.userInfo.SetUserInfo(jObject);
                        param.agentContext.SetOnlineMode();
                    }
                }
                catch (Exception ex)
                {
                    CommonHelper.SetErrorMessage(ex.StackTrace, ex.Message);
                }
                param.sleepSignal.WaitOne(param.userInfo.heartbeat_interval);
                // Reset re-arms the signal, so a Set that ended this wait does not cut the next
                // one short.
                param.sleepSignal.Reset();
            }
        }
    }
}
