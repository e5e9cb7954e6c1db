// Stand-in for the agent's web server: answers the commands that the agent posts to
// {server_url}/handler.aspx from the users and agentVersion of a JSON data file.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SAMQ2.Agent.Common;
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace Stubs
{
    public class WebServer
    {
        private static readonly string[] ids = { "company_no", "user_no", "computer_no" };

        public JObject data;
        private HttpListener m_listener;

        public WebServer(string data_path)
        {
            data = JObject.Parse(File.ReadAllText(data_path));
        }

        public void Start()
        {
            HttpListener listener = m_listener = new HttpListener();
            listener.Prefixes.Add(ConfigurationManager.AppSettings["server_url"] + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try { Answer(listener.GetContext()); }
                    catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            m_listener.Stop();
            m_listener.Close();
        }

        private void Answer(HttpListenerContext context)
        {
            if (context.Request.Url.AbsolutePath != "/handler.aspx")
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
                return;
            }
            NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
            string cmd = context.Request.QueryString["cmd"] ?? form["cmd"];
            JObject request = new JObject();
            foreach (string key in form.AllKeys)
            {
                request[key] = key == "StackTrace" || key == "Message" ? HttpUtility.UrlDecode(form[key]) : form[key];
            }
            if (form["ep"] != null)
            {
                request.Merge(JObject.Parse(CommonHelper.Decrypt2(form["ep"], GlobalParam.shared.agent_cipher_key) ?? "{}"));
            }
            Console.WriteLine($"{cmd} {request.ToString(Formatting.None)}");
            byte[] bytes = Encoding.UTF8.GetBytes(Handle(cmd, request).ToString(Formatting.None));
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private JObject Handle(string cmd, JObject request)
        {
            JToken user = data["users"].FirstOrDefault(u => ids.All(id => request[id] == null || (string)u[id] == (string)request[id]));
            switch (cmd)
            {
                case "GetAgentUserInfo":
                    if (user == null)
                    {
                        return new JObject { ["code"] = 1 };
                    }
                    JObject reply = new JObject { ["code"] = 0 };
                    reply.Merge(user);
                    return reply;
                case "DeleteAgent":
                    user?.Remove();
                    return new JObject { ["code"] = user == null ? 1 : 0 };
                case "GetVersion":
                    return new JObject { ["code"] = 0, ["agentVersion"] = data["agentVersion"] };
                case "SetErrorMessage":
                    return new JObject { ["code"] = 0 };
                default:
                    return new JObject { ["code"] = 1 };
            }
        }
    }
}
