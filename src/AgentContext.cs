/*
 * Runs the agent's tray presence: it owns the notify icon and its context menu, decides at startup
 * whether to show the login page or start Worker, and switches between online and offline modes.
 * The constructor reads the stored company and user numbers and asks the server for user info
 * through RequestUserInfo. On success it stores that info in GlobalParam.shared.userInfo and
 * starts Worker. MakeMenu builds the menu from userInfo.auth_list, so user info must be set before
 * it runs. SetOfflineMode and SetOnlineMode change the heartbeat interval, set sleepSignal and
 * rebuild the menu, and ResetLogin drops the stored IDs and returns to the login state.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NLog;
using SAMQ2.Agent.Common;
using SAMQ2.Agent.Properties;
using System.Configuration;

namespace SAMQ2.Agent
{
    public class AgentContext : ApplicationContext
    {
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int description, int reservedValue);

        public NotifyIcon m_trayIcon;

        public Main mainForm;

        /// <summary>
        /// Starts true, so SetOnlineMode only rebuilds the menu and returns until SetOfflineMode
        /// has cleared it.
        /// </summary>
        private bool m_isOnlineMode = true;

        /// <summary>
        /// Set from the message-box thread in SetOfflineMode and cleared by SetOnlineMode; while it
        /// is false, SetOfflineMode only shows the warning instead of switching.
        /// </summary>
        private bool m_isShowCheckConnectionMessage;

		/// <summary>
		/// Passing the form to ApplicationContext ties the message loop's lifetime to that form,
		/// which is why Main turns user closes into a hide.
		/// </summary>
		public AgentContext(Form mainForm) : base(mainForm)
		{
			// Registered before anything else, so code that reaches the context through
			// GlobalParam during startup finds this instance.
			GlobalParam.shared.agentContext = this;
			m_trayIcon = new NotifyIcon
			{
				Icon = Resources.tray_icon,
				ContextMenu = new ContextMenu(),
				Visible = true,
				Text = "SAMQ"
			};
			LogManager.GetCurrentClassLogger().Trace("ID 등록 체크");
			// With either ID missing from the registry, the menu offers only login and removal,
			// the login page opens at once, and Worker is not started.
			if (string.IsNullOrEmpty(CommonHelper.GetRegistry("company_no")) || string.IsNullOrEmpty(CommonHelper.GetRegistry("user_no")))
			{
				m_trayIcon.ContextMenu.MenuItems.Clear();
				m_trayIcon.ContextMenu.MenuItems.Add(new MenuItem("로그인", DisplayLoginForm));
				m_trayIcon.ContextMenu.MenuItems.Add(new MenuItem("삭제", DisplayRemoveProgramForm));
				DisplayLoginForm(null, null);
				return;
			}
			string reply = RequestUserInfo();
			// An empty reply and a nonzero code both fall back to the login page, and the tray
			// menu stays as the empty ContextMenu created above.
			if (string.IsNullOrEmpty(reply))
			{
				DisplayLoginForm(null, null);
				return;
			}
			JObject jObject = JObject.Parse(reply);
			if (jObject["code"].Value<int>() != 0)
			{
				DisplayLoginForm(null, null);
			}
			else
			{
				// User info is stored before Worker starts, since MakeMenu and the mode switches
				// read auth_list and the intervals from it.
				GlobalParam.shared.userInfo.SetUserInfo(jObject);
				LogManager.GetCurrentClassLogger().Trace("Worker 실행");
				Worker.shared.Start();
			}
		}

		public string RequestUserInfo()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary["url"] = $"{ConfigurationManager.AppSettings["server_url"]}/handler.aspx";
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("cmd=GetAgentUserInfo");
			Dictionary<string, object> epParam = new Dictionary<string, object>();
			// Values already held in userInfo win, and the registry is read only when they are
			// null or empty, as on the constructor's call before SetUserInfo has run.
			string company_no = GlobalParam.shared.userInfo.company_no;
			if (string.IsNullOrEmpty(company_no))
			{
				company_no = CommonHelper.GetRegistry("company_no");
			}
			epParam["company_no"] = company_no;
			string user_no = GlobalParam.shared.userInfo.user_no;
			if (string.IsNullOrEmpty(user_no))
			{
				user_no = CommonHelper.GetRegistry("user_no");
			}
			epParam["user_no"] = user_no;
			// The T is not a format specifier, so it is copied as is, giving a timestamp shaped
			// like yyyy-MM-ddTHH:mm:ss from userInfo.current_time.
			epParam["request_date"] = GlobalParam.shared.userInfo.current_time.ToString("yyyy-MM-ddTHH:mm:ss");
			// The JSON is encrypted with agent_cipher_key, then + and = are escaped by hand
			// because postData is form-encoded, where a bare + would be read as a space and =
			// would break the field.
			string ep = CommonHelper.Encrypt2(JsonConvert.SerializeObject(epParam), GlobalParam.shared.agent_cipher_key).Replace("+", "%2B").Replace("=", "%3D");
			stringBuilder.Append($"&ep={ep}");
			dictionary["postData"] = stringBuilder.ToString();
			return CommonHelper.RequestWebPage(dictionary);
		}

        public void DisplayLoginForm(object sender, EventArgs e)
        {
            LogManager.GetCurrentClassLogger().Trace("LoginForm Show");
            WebWindow.Display("loginForm", "agent/login.aspx", "로그인");
        }

        public void DisplayRemoveProgramForm(object sender, EventArgs e)
        {
            try
            {
                LogManager.GetCurrentClassLogger().Info("Uninstall 실행");
                // uninst.exe is looked for beside the entry assembly; when it is missing, only a
                // log line is written.
                string uninstPath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "uninst.exe");
                if (!File.Exists(uninstPath))
                {
                    LogManager.GetCurrentClassLogger().Info("uninst.exe 파일이 없습니다.");
                }
                else
                {
                    LogManager.GetCurrentClassLogger().Info("uninst.exe 파일 실행");
                    // Started without waiting; an exception from the path lookup or the launch
                    // goes to SetErrorMessage and is not thrown back to the menu.
                    Process.Start(uninstPath, "/S -nmuninstall");
                }
            }
            catch (Exception ex)
            {
                CommonHelper.SetErrorMessage(ex.StackTrace, ex.Message);
            }
        }

        private void Exit(object sender, EventArgs e)
        {
            Worker.shared.Stop();
        }

		public void MakeMenu()
		{
			// Offline mode leaves the tray menu empty.
			if (!m_isOnlineMode)
			{
				m_trayIcon.ContextMenu.MenuItems.Clear();
				return;
			}
			m_trayIcon.ContextMenu.MenuItems.Clear();
			m_trayIcon.ContextMenu.MenuItems.Add(new MenuItem("사용자 정보", DisplayUser));
			// Each entry appears only if its permission string is in auth_list.
			if (GlobalParam.shared.userInfo.auth_list.Contains("에이전트_자산관리"))
			{
				m_trayIcon.ContextMenu.MenuItems.Add(new MenuItem("자산관리", DisplayMenu));
			}
			if (GlobalParam.shared.userInfo.auth_list.Contains("에이전트_스토어"))
			{
				m_trayIcon.ContextMenu.MenuItems.Add(new MenuItem("스토어", DisplaySolution));
			}
			// The options item and its sub-items are always built, but each is attached only with
			// its own permission, so a user holding only a sub-item permission sees no options
			// entry.
			MenuItem optionMenuItem = new MenuItem();
			optionMenuItem.Text = "옵션";
			if (GlobalParam.shared.userInfo.auth_list.Contains("에이전트_옵션"))
			{
				m_trayIcon.ContextMenu.MenuItems.Add(optionMenuItem);
			}
			MenuItem optionSubItem = new MenuItem();
			optionSubItem.Text = "서비스 장애 신고 리스트";
			optionSubItem.Click += delegate(object click, EventArgs eClick)
			{
				WebWindow.Display("error_report_list", "agent/error_list.aspx", "서비스 장애신고");
			};
			if (GlobalParam.shared.userInfo.auth_list.Contains("에이전트_서비스장애신고리스트"))
			{
				optionMenuItem.MenuItems.Add(optionSubItem);
			}
			optionSubItem = new MenuItem();
			optionSubItem.Text = "비밀번호 변경";
			optionSubItem.Click += delegate(object click, EventArgs eClick)
			{
				WebWindow.Display("change_password", "agent/password.aspx", "비밀번호 변경");
			};
			if (GlobalParam.shared.userInfo.auth_list.Contains("에이전트_비밀번호변경"))
			{
				optionMenuItem.MenuItems.Add(optionSubItem);
			}
			// Removal needs both agent_deletable_yn equal to Y and the delete permission.
			if (GlobalParam.shared.userInfo.agent_deletable_yn == "Y" && GlobalParam.shared.userInfo.auth_list.Contains("에이전트_삭제"))
			{
				m_trayIcon.ContextMenu.MenuItems.Add(new MenuItem("삭제", DisplayRemoveProgramForm));
			}
			// Removing before adding keeps exactly one DoubleClick handler however often MakeMenu
			// runs.
			m_trayIcon.DoubleClick -= DisplayUser;
			m_trayIcon.DoubleClick += DisplayUser;
		}

		public void SetOfflineMode()
		{
			if (!m_isOnlineMode)
			{
				return;
			}
			// The first offline call only shows a warning on a background thread and returns
			// without switching, and the mode changes on a later call once the flag is set;
			// MessageBox.Show blocks that thread, not the caller.
			if (!m_isShowCheckConnectionMessage)
			{
				new Thread((ThreadStart)delegate
				{
					m_isShowCheckConnectionMessage = true;
					MessageBox.Show("Check Ethernet Connection", "SAMQ", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
				})
				{
					IsBackground = true
				}.Start();
				return;
			}
			LogManager.GetCurrentClassLogger().Trace("SetOfflineMode");
			GlobalParam.shared.agentContext.m_trayIcon.ShowBalloonTip(60000, "Offline Mode", "Switched to offline mode because connection for the server was not working.", ToolTipIcon.Info);
			LogManager.GetCurrentClassLogger().Trace("SetOfflineMode : 서버 조회 주기 1분으로 변경");
			// The interval is stored before sleepSignal is set, so anything woken by the signal
			// reads the short interval.
			GlobalParam.shared.userInfo.heartbeat_interval = GlobalParam.shared.userInfo.default_short_interval;
			GlobalParam.shared.sleepSignal.Set();
			// Cleared before MakeMenu so the menu is rebuilt empty.
			m_isOnlineMode = false;
			MakeMenu();
		}

		public void SetOnlineMode()
		{
			// From offline mode this still builds the empty menu; the full one is built once the
			// flag changes below.
			MakeMenu();
			if (m_isOnlineMode)
			{
				return;
			}
			// Clearing the flag makes the next loss of connection show the warning again before
			// switching.
			if (m_isShowCheckConnectionMessage)
			{
				m_isShowCheckConnectionMessage = false;
			}
			GlobalParam.shared.agentContext.m_trayIcon.ShowBalloonTip(60000, "Online Mode", "Switched to online mode.", ToolTipIcon.Info);
			LogManager.GetCurrentClassLogger().Trace("SetOnlineMode");
			try
			{
				// When the server reports a newer agent, every running SAMQ2.Updater process is
				// killed, and the second lookup only decides whether success is logged. Failures
				// from the version check or Kill land in the catch and do not stop the switch.
				if (HasNewAgentVersion())
				{
					Process[] processesByName = Process.GetProcessesByName("SAMQ2.Updater");
					if (processesByName.Length != 0)
					{
						foreach (Process process in processesByName)
						{
							process.Kill();
						}
						processesByName = Process.GetProcessesByName("SAMQ2.Updater");
						if (processesByName.Length == 0)
						{
							LogManager.GetCurrentClassLogger().Trace("AgentContext - SetOnlineMode : SAMQ2.Updater 종료 성공");
						}
					}
				}
			}
			catch (Exception ex)
			{
				CommonHelper.SetErrorMessage(ex.StackTrace, ex.Message);
			}
			LogManager.GetCurrentClassLogger().Trace("SetOnlineMode : 서버 조회 주기 5분으로 변경");
			GlobalParam.shared.userInfo.heartbeat_interval = GlobalParam.shared.userInfo.default_interval;
			GlobalParam.shared.sleepSignal.Set();
			// Set before the final MakeMenu so the full, permission-based menu replaces the empty
			// one.
			m_isOnlineMode = true;
			MakeMenu();
		}

		private bool HasNewAgentVersion()
		{
			string[] versionParts = AssemblyName.GetAssemblyName(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "SAMQ2.Agent.exe")).Version.ToString().Split('.');
			int currentVersion = Convert.ToInt32(versionParts[0]) * 1000000 + Convert.ToInt32(versionParts[1]) * 10000 + Convert.ToInt32(versionParts[2]) * 100 + Convert.ToInt32(versionParts[3]);
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary["url"] = $"{ConfigurationManager.AppSettings["server_url"]}/handler.aspx";
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("cmd=GetVersion");
			stringBuilder.Append("&module=SAMQ2.Agent");
			dictionary["postData"] = stringBuilder.ToString();
			string reply = CommonHelper.RequestWebPage(dictionary);
			// An empty reply or a nonzero code counts as no update.
			if (string.IsNullOrEmpty(reply))
			{
				return false;
			}
			JObject jObject = JObject.Parse(reply);
			if (jObject["code"].Value<int>() != 0)
			{
				LogManager.GetCurrentClassLogger().Trace($"업데이터 오류 코드 : {jObject["code"].Value<int>()}");
				return false;
			}
			int serverVersion = jObject["agentVersion"].Value<int>();
			// Only a strictly larger server number, which must use the same packed form, counts as
			// a new version.
			if (serverVersion <= currentVersion)
			{
				return false;
			}
			LogManager.GetCurrentClassLogger().Trace($"신규버전:{serverVersion} 현재버전:{currentVersion}");
			return true;
		}

		public void UpdateAgent(object sender, EventArgs e)
		{
			GlobalParam.shared.service.KillProcess("SAMQ2.Updater");
		}

		public void UpdatePolicy(object sender, EventArgs e)
		{
			GlobalParam.shared.sleepSignal.Set();
		}

		private void DisplayUser(object sender, EventArgs e)
		{
			WebWindow.Display("userForm", "agent/main.aspx", "사용자 정보");
		}

		private void DisplayMenu(object sender, EventArgs e)
		{
			WebWindow.Display("menuForm", "agent/menu.aspx", "자산관리");
		}

		private void DisplaySolution(object sender, EventArgs e)
		{
			WebWindow.Display("menu_store", "agent/menu_store.aspx", "스토어");
		}

		public void ResetLogin()
		{
			// The block runs through CommonHelper.Invoke on MainForm, and blanking both registry
			// IDs makes the next start take the constructor's login-only path.
			CommonHelper.Invoke(MainForm, delegate
			{
				CommonHelper.SetRegistry("company_no", "");
				CommonHelper.SetRegistry("user_no", "");
				m_trayIcon.ContextMenu.MenuItems.Clear();
				m_trayIcon.ContextMenu.MenuItems.Add(new MenuItem("로그인", GlobalParam.shared.agentContext.DisplayLoginForm));
				m_trayIcon.ContextMenu.MenuItems.Add(new MenuItem("삭제", GlobalParam.shared.agentContext.DisplayRemoveProgramForm));
				// Forms are closed from the end backwards because closing one removes it from
				// OpenForms and would shift later indexes; forms named Menu are kept.
				for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
				{
					if (Application.OpenForms[i].Name != "Menu")
					{
						Application.OpenForms[i].Close();
					}
				}
				DisplayLoginForm(null, null);
			});
		}
    }
}
