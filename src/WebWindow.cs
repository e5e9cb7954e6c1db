/*
 * Opens server pages in an embedded browser form, one window per form name, and lets page script
 * hand a login result back. LoginSuccess copies the reply into the shared user info and the
 * registry, starts Worker, then closes the window.
 */
using Newtonsoft.Json.Linq;
using SAMQ2.Agent.Common;
using SAMQ2.Agent.Properties;
using System.Configuration;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SAMQ2.Agent
{
    [ComVisible(true)]
    public class WebWindow : Form
    {
        public WebWindow(string name, string url, string title)
        {
            Name = name;
            Text = title;
            Icon = Resources.tray_icon;
            ClientSize = new Size(800, 600);
            // The class is ComVisible so that script in the page can call LoginSuccess through
            // window.external.
            WebBrowser browser = new WebBrowser { Dock = DockStyle.Fill, ObjectForScripting = this };
            Controls.Add(browser);
            browser.Navigate($"{ConfigurationManager.AppSettings["server_url"]}/{url}");
        }

        public static void Display(string name, string url, string title)
        {
            // OpenForms finds the form by Name, so a repeat call only reactivates that window and
            // ignores the new url and title.
            Form form = Application.OpenForms[name];
            if (form == null)
            {
                form = new WebWindow(name, url, title);
                form.Show();
            }
            form.Activate();
        }

        public void LoginSuccess(string user_info)
        {
            JObject jObject = JObject.Parse(user_info);
            GlobalParam.shared.userInfo.SetUserInfo(jObject);
            CommonHelper.SetRegistry("company_no", (string)jObject["company_no"]);
            CommonHelper.SetRegistry("user_no", (string)jObject["user_no"]);
            CommonHelper.SetRegistry("computer_no", (string)jObject["computer_no"]);
            Worker.shared.Start();
            Close();
        }
    }
}
