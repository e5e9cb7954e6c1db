/*
 * Runs the agent on its own UI thread in each test, against the web server and service kept by the
 * shared StandIns fixture, and checks tray menu text, open WebWindow names, registry ids and the
 * requests the server printed. The constructor reloads the server data from server_data.json,
 * replaces the shared UserInfo and registers ids 1, 100 and 1000, so each test starts registered
 * unless it changes the registry or the user first. The tests run one at a time, because
 * GlobalParam, Worker.shared, the registry and the console buffer are shared by all of them.
 */
using Newtonsoft.Json.Linq;
using SAMQ2.Agent.Common;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SAMQ2.Agent.Tests
{
    [Collection("agent")]
    public class AgentTests
    {
        /// <summary>
        /// Tray menu text that the tests expect for the unmodified first user of server_data.json,
        /// joined with commas as Agent.Menu gives it.
        /// </summary>
        private const string full_menu = "사용자 정보,자산관리,스토어,옵션,삭제";
        private readonly StandIns m_standIns;

        public AgentTests(StandIns standIns)
        {
            m_standIns = standIns;
            // Reloaded for every test, since the tests edit users and agentVersion in place and
            // the WebServer object lives as long as the fixture.
            m_standIns.web.data = JObject.Parse(File.ReadAllText(Path.Combine(StandIns.dir, "server_data.json")));
            // A fresh UserInfo keeps ids and auth_list from an earlier test's agent out of this
            // one.
            GlobalParam.shared.userInfo = new UserInfo();
            Register("1", "100", "1000");
        }

        /// <summary>
        /// Edits to this entry show up in the server's next GetAgentUserInfo reply, because Handle
        /// merges the matched entry itself.
        /// </summary>
        private JObject User => (JObject)m_standIns.web.data["users"][0];

        private static void Register(string company_no, string user_no, string computer_no)
        {
            CommonHelper.SetRegistry("company_no", company_no);
            CommonHelper.SetRegistry("user_no", user_no);
            CommonHelper.SetRegistry("computer_no", computer_no);
        }

        private static Process StartUpdater()
        {
            // Delete first because File.Copy throws when the target exists. The copy runs sleep
            // for 60 seconds under the name SAMQ2.Updater, giving tests a process that they expect
            // the agent to end.
            string path = Path.Combine(Path.GetTempPath(), "SAMQ2.Updater");
            File.Delete(path);
            File.Copy("/bin/sleep", path);
            return Process.Start(path, "60");
        }

        [Fact]
        public void UnregisteredStart_OffersLoginAndRemove_AndOpensLoginWindow()
        {
            Register("", "", "");
            using (Agent agent = new Agent())
            {
                Assert.Equal("로그인,삭제", agent.Menu());
                Assert.Equal("loginForm:로그인", agent.Windows);
            }
        }

        [Fact]
        public void RegisteredStart_BuildsMenuFromAuthList()
        {
            // This grant list with agent_deletable_yn N is expected to give 사용자 정보,자산관리,옵션: 스토어 is
            // not granted, 삭제 is dropped despite its grant, and the 옵션 submenu holds only 비밀번호 변경.
            User["auth_list"] = new JArray("에이전트_자산관리", "에이전트_옵션", "에이전트_비밀번호변경", "에이전트_삭제");
            User["agent_deletable_yn"] = "N";
            using (Agent agent = new Agent())
            {
                // The menu fills in asynchronously, so the test polls for up to 30 seconds instead
                // of asserting once.
                Agent.Until(() => agent.Menu() == "사용자 정보,자산관리,옵션");
                Assert.Equal("비밀번호 변경", agent.Menu(agent.Item("옵션")));
                Assert.Equal("", agent.Windows);
                Assert.Equal("100", GlobalParam.shared.userInfo.user_no);
            }
        }

        [Fact]
        public void RegisteredStart_UnknownUserOrNoServer_OpensLoginWindow()
        {
            // No server user has user_no 999, so the server's lookup finds nobody and the agent is
            // expected to start at the login window with an empty menu.
            Register("1", "999", "1000");
            using (Agent agent = new Agent())
            {
                Assert.Equal("loginForm:로그인", agent.Windows);
                Assert.Equal("", agent.Menu());
            }
            Register("1", "100", "1000");
            // With the server stopped, a registered start must also end at the login window;
            // finally restarts the server so that later tests in the fixture still reach it.
            m_standIns.web.Stop();
            try
            {
                using (Agent agent = new Agent())
                {
                    Assert.Equal("loginForm:로그인", agent.Windows);
                }
            }
            finally
            {
                m_standIns.web.Start();
            }
        }

        [Fact]
        public void LoginHandBack_RegistersPc_StartsWorker_AndClosesWindow()
        {
            Register("", "", "");
            using (Agent agent = new Agent())
            {
                // Both steps run on the UI thread: the test finds the login window and calls
                // LoginSuccess as page script would, with a reply shaped like a GetAgentUserInfo
                // answer (code 0 merged with the user).
                WebWindow login = agent.OnUi(() => Application.OpenForms.OfType<WebWindow>().Single());
                JObject reply = new JObject { ["code"] = 0 };
                reply.Merge(User);
                agent.OnUi(() => login.LoginSuccess(reply.ToString()));

                Assert.Equal("1", CommonHelper.GetRegistry("company_no"));
                Assert.Equal("100", CommonHelper.GetRegistry("user_no"));
                Assert.Equal("1000", CommonHelper.GetRegistry("computer_no"));
                Agent.Until(() => agent.Menu() == full_menu);
                Assert.Equal("", agent.Windows);
            }
        }

        [Fact]
        public void TrayItems_OpenOneWindowPerName_AndReuseIt()
        {
            using (Agent agent = new Agent())
            {
                Agent.Until(() => agent.Menu() == full_menu);
                agent.OnUi(() =>
                {
                    // The second click on the same item must not add a window, because Display
                    // reuses a form by Name; the expected list has one userForm.
                    agent.Item("사용자 정보").PerformClick();
                    agent.Item("사용자 정보").PerformClick();
                    agent.Item("자산관리").PerformClick();
                    agent.Item("스토어").PerformClick();
                    // Every item of the 옵션 submenu is clicked, which should open the last two
                    // windows in the expected list.
                    foreach (MenuItem item in agent.Item("옵션").MenuItems)
                    {
                        item.PerformClick();
                    }
                });
                Assert.Equal("userForm:사용자 정보,menuForm:자산관리,menu_store:스토어,error_report_list:서비스 장애신고,change_password:비밀번호 변경", agent.Windows);
            }
        }

        [Fact]
        public void UpdatePolicy_QueriesAtOnce_AndRebuildsMenu()
        {
            User["agent_deletable_yn"] = "N";
            using (Agent agent = new Agent())
            {
                Agent.Until(() => agent.Menu() == "사용자 정보,자산관리,스토어,옵션");
                User["agent_deletable_yn"] = "Y";
                User["auth_list"] = new JArray("에이전트_스토어", "에이전트_삭제");
                // UpdatePolicy with null sender and args is expected to query the server at once
                // instead of waiting for the heartbeat, so the new grants and flag give 사용자
                // 정보,스토어,삭제.
                agent.context.UpdatePolicy(null, null);
                Agent.Until(() => agent.Menu() == "사용자 정보,스토어,삭제");
            }
        }

        [Fact]
        public void ServerLoss_NoticeFirst_ThenOffline_ThenOnlineWithVersionCheck()
        {
            // agentVersion is set before the start, so that once the server is back the test can
            // expect a GetVersion request and the updater to exit.
            m_standIns.web.data["agentVersion"] = 99000000;
            using (Process updater = StartUpdater())
            using (Agent agent = new Agent())
            {
                UserInfo userInfo = GlobalParam.shared.userInfo;
                Agent.Until(() => agent.Menu() == full_menu);
                m_standIns.web.Stop();

                // First query without a server: a form titled SAMQ must appear while the full menu
                // and the default interval stay.
                agent.context.UpdatePolicy(null, null);
                Agent.Until(() => Application.OpenForms.OfType<Form>().Any(f => f.Text == "SAMQ"));
                Assert.Equal(full_menu, agent.Menu());
                Assert.Equal(userInfo.default_interval, userInfo.heartbeat_interval);

                // Second failed query: the menu is expected to empty, the interval to drop to
                // default_short_interval, and the updater to keep running.
                agent.context.UpdatePolicy(null, null);
                Agent.Until(() => agent.Menu() == "");
                Assert.Equal(userInfo.default_short_interval, userInfo.heartbeat_interval);
                Assert.False(updater.HasExited);

                // Server restarted: the full menu and default interval return, a GetVersion
                // request with module SAMQ2.Agent is printed by the server, and the updater must
                // end.
                m_standIns.web.Start();
                agent.context.UpdatePolicy(null, null);
                Agent.Until(() => agent.Menu() == full_menu);
                Assert.Equal(userInfo.default_interval, userInfo.heartbeat_interval);
                Assert.Equal("SAMQ2.Agent", (string)m_standIns.Request("GetVersion")["module"]);
                Agent.Until(() => updater.HasExited);
            }
        }

        [Fact]
        public void BackOnline_BuildsFullMenu_WithoutAnotherRound()
        {
            using (Agent agent = new Agent())
            {
                Agent.Until(() => agent.Menu() == full_menu);
                Worker.shared.Stop();
                // SetOfflineMode is repeated inside the poll because a Worker round that was
                // already under way may still switch the agent online after Stop; SetOnlineMode
                // must then rebuild the full menu without another server round.
                Agent.Until(() => { agent.context.SetOfflineMode(); return agent.Menu() == ""; });
                agent.context.SetOnlineMode();
                Assert.Equal(full_menu, agent.Menu());
            }
        }

        [Fact]
        public void UserDroppedByServer_ResetsLogin()
        {
            using (Agent agent = new Agent())
            {
                Agent.Until(() => agent.Menu() == full_menu);
                agent.OnUi(() => agent.Item("사용자 정보").PerformClick());
                ((JArray)m_standIns.web.data["users"]).Clear();
                // With users cleared, the lookup misses and GetAgentUserInfo answers code 1, so
                // Worker calls ResetLogin and returns. The test then expects the login menu, only
                // the login window, emptied registry ids and a UI thread that is still running.
                agent.context.UpdatePolicy(null, null);

                Agent.Until(() => agent.Menu() == "로그인,삭제");
                Agent.Until(() => agent.Windows == "loginForm:로그인");
                Assert.Equal("", CommonHelper.GetRegistry("company_no"));
                Assert.Equal("", CommonHelper.GetRegistry("user_no"));
                Assert.True(agent.Running);
            }
        }

        [Fact]
        public void RemoveItem_StartsUninstaller_OrLogsItsAbsence()
        {
            string uninst = Path.Combine(StandIns.dir, "uninst.exe");
            string args = Path.Combine(StandIns.dir, "uninst.args");
            File.Delete(args);
            // uninst.exe is a shell script that writes its arguments to uninst.args, so the remove
            // item is judged by the arguments it passes; args is deleted first so that a file from
            // an earlier run cannot satisfy the wait.
            File.WriteAllText(uninst, $"#!/bin/sh\necho \"$@\" > '{args}'\n");
            Process.Start("chmod", $"+x \"{uninst}\"").WaitForExit();
            Register("", "", "");
            using (Agent agent = new Agent())
            {
                agent.OnUi(() => agent.Item("삭제").PerformClick());
                Agent.Until(() => File.Exists(args) && File.ReadAllText(args) == "/S -nmuninstall\n");

                // Without the file, the click is expected only to log a message; Flush makes NLog
                // write it out before the log is read.
                File.Delete(uninst);
                agent.OnUi(() => agent.Item("삭제").PerformClick());
                NLog.LogManager.Flush();
                Assert.Contains("uninst.exe 파일이 없습니다.", File.ReadAllText(Path.Combine(StandIns.dir, "SAMQ2.Agent.log")));
            }
        }

        [Fact]
        public void UninstallNotice_DeletesRegistration_WithoutWindow()
        {
            // A separate mono process with -nmuninstall must finish within 60 seconds and reach
            // this process's web server; its DeleteAgent request has to carry the ids registered
            // by the constructor, and the next start is expected at the login window.
            Process process = Process.Start(new ProcessStartInfo("mono", "SAMQ2.Agent.exe -nmuninstall") { WorkingDirectory = StandIns.dir, UseShellExecute = false });
            Assert.True(process.WaitForExit(60000));

            JObject request = m_standIns.Request("DeleteAgent");
            Assert.Equal(new[] { "1", "1000", "100" }, new[] { "company_no", "computer_no", "user_no" }.Select(id => (string)request[id]));
            using (Agent agent = new Agent())
            {
                Assert.Equal("loginForm:로그인", agent.Windows);
            }
        }

        [Fact]
        public void ErrorReport_ReachesServerIntact()
        {
            try
            {
                // The message holds %, & and +, which form encoding would alter; the server
                // decodes Message and StackTrace once more after parsing the form, and the test
                // expects both unchanged.
                throw new InvalidOperationException("오류 100% & a+b=c");
            }
            catch (Exception ex)
            {
                CommonHelper.SetErrorMessage(ex.StackTrace, ex.Message);
                JObject request = m_standIns.Request("SetErrorMessage");
                Assert.Equal(ex.Message, (string)request["Message"]);
                Assert.Equal(ex.StackTrace, (string)request["StackTrace"]);
                Assert.Equal("SAMQ2.Agent", (string)request["module"]);
                Assert.Equal("1000", (string)request["computer_no"]);
            }
        }

        [Fact]
        public void MainWindow_SpansScreens_AndUserCloseOnlyHides()
        {
            using (Agent agent = new Agent())
            {
                Form main = agent.context.MainForm;
                Agent.Until(() => agent.OnUi(() => main.Visible));
                // The main form is expected to be as wide as all screens together, and closing it
                // must only hide it while the UI thread keeps running.
                Assert.Equal(Screen.AllScreens.Sum(s => s.Bounds.Width), agent.OnUi(() => main.Width));
                agent.OnUi(() => main.Close());
                Assert.False(agent.OnUi(() => main.Visible));
                Assert.True(agent.Running);
            }
        }

        [Fact]
        public void UpdateAgent_AsksServiceToEndUpdater()
        {
            using (Process updater = StartUpdater())
            using (Agent agent = new Agent())
            {
                // UpdateAgent is expected to end the running SAMQ2.Updater process.
                agent.context.UpdateAgent(null, null);
                Agent.Until(() => updater.HasExited);
            }
        }
    }
}
