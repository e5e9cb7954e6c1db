/*
 * Sets up, once for the agent test collection, the WebServer and the NMService host inside this
 * process, then runs SAMQ2.Agent.exe once with -nmuninstall so that it loads as the domain's entry
 * assembly. Console output goes into a buffer, and Request reads back from it the JSON of the last
 * line the web server printed for a command. Agent starts one agent on a new STA thread with its
 * own message loop, reads the tray menu and open windows on that thread, and on Dispose stops
 * Worker, closes the windows and ends the loop.
 */
using Newtonsoft.Json.Linq;
using SAMQ2.Agent;
using SAMQ2.Agent.Common;
using Stubs;
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SAMQ2.Agent.Tests
{
    /// <summary>
    /// xUnit creates StandIns once for the agent collection and passes it to each AgentTests
    /// constructor; the assembly attribute keeps the tests from running in parallel.
    /// </summary>
    [CollectionDefinition("agent")]
    public class AgentCollection : ICollectionFixture<StandIns> { }

    // Both stand-ins in this process; the web server's printed lines are kept in output.
    public sealed class StandIns : IDisposable
    {
        public static readonly string dir = AppDomain.CurrentDomain.BaseDirectory;
        public readonly WebServer web = new WebServer(Path.Combine(dir, "server_data.json"));
        public readonly StringWriter output = new StringWriter();
        private readonly ServiceHost m_host;

        public StandIns()
        {
            // Synchronized because the listener thread writes lines while tests read the buffer.
            Console.SetOut(TextWriter.Synchronized(output));
            m_host = Stubs.NMService.Open();
            web.Start();
            // As in the program, SAMQ2.Agent.exe becomes this domain's entry assembly.
            AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(dir, "SAMQ2.Agent.exe"), new[] { "-nmuninstall" });
        }

        public JObject Request(string cmd)
        {
            // Last picks the newest request for the command and throws when no line starts with
            // the command and a space; the JSON begins right after that space, as WebServer prints
            // it.
            string line = output.ToString().Split('\n').Last(l => l.StartsWith(cmd + " "));
            return JObject.Parse(line.Substring(cmd.Length + 1));
        }

        public void Dispose()
        {
            web.Stop();
            m_host.Close();
        }
    }

    // The agent as Program runs it: AgentContext(new Main()) in Application.Run on an STA thread.
    public sealed class Agent : IDisposable
    {
        public AgentContext context;
        private readonly Thread m_ui;

        public Agent()
        {
            ManualResetEvent created = new ManualResetEvent(false);
            Exception error = null;
            m_ui = new Thread(() =>
            {
                // The context is built on the UI thread because WinForms controls belong to the
                // thread that creates them. created is set in finally so that the constructor
                // never waits forever, and a failure is rethrown below.
                try { context = new AgentContext(new Main()); }
                catch (Exception ex) { error = ex; }
                finally { created.Set(); }
                if (error == null)
                {
                    Application.Run(context);
                }
            });
            // WinForms and the COM-based WebBrowser need a single-threaded apartment.
            m_ui.SetApartmentState(ApartmentState.STA);
            m_ui.Start();
            created.WaitOne();
            if (error != null)
            {
                throw new InvalidOperationException("The agent did not start", error);
            }
            // Control.Invoke throws before the form has a handle, so OnUi is only usable after
            // this wait.
            Until(() => context.MainForm.IsHandleCreated);
        }

        public bool Running => m_ui.IsAlive;

        /// <summary>
        /// Invoke blocks until the delegate has run on the UI thread and returns object, hence the
        /// cast.
        /// </summary>
        public T OnUi<T>(Func<T> func) => (T)context.MainForm.Invoke(func);

        public void OnUi(Action action) => context.MainForm.Invoke(action);

        /// <summary>
        /// Gives the item texts joined by commas, such as 로그인,삭제 for an unregistered start, or an
        /// empty string for an empty menu; pass a submenu to read it instead.
        /// </summary>
        public string Menu(Menu menu = null) => OnUi(() => string.Join(",", (menu ?? context.m_trayIcon.ContextMenu).MenuItems.Cast<MenuItem>().Select(i => i.Text)));

        /// <summary>
        /// First throws InvalidOperationException when no top-level item has this text.
        /// </summary>
        public MenuItem Item(string text) => context.m_trayIcon.ContextMenu.MenuItems.Cast<MenuItem>().First(i => i.Text == text);

        /// <summary>
        /// Each open WebWindow as Name:Text, in OpenForms order, such as loginForm:로그인.
        /// </summary>
        public string Windows => OnUi(() => string.Join(",", Application.OpenForms.OfType<WebWindow>().Select(f => f.Name + ":" + f.Text)));

        public static void Until(Func<bool> condition, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            // Polls every 50 ms until the deadline, then checks once more, so a condition that
            // turns true at the deadline still passes and a timeout fails as an assertion.
            while (!condition() && DateTime.Now < end)
            {
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }

        public void Dispose()
        {
            // Stopping Worker first keeps its rounds from changing the menu while the agent is
            // torn down.
            Worker.shared.Stop();
            // The connection notice has its own thread and message loop; it ends with the agent.
            foreach (Form notice in Application.OpenForms.OfType<Form>().Where(f => f.Text == "SAMQ").ToList())
            {
                notice.Invoke(new Action(notice.Close));
            }
            OnUi(() =>
            {
                // ToList copies OpenForms, because disposing a form removes it from the collection
                // being looped over.
                foreach (Form form in Application.OpenForms.OfType<WebWindow>().ToList())
                {
                    form.Dispose();
                }
                context.ExitThread();
            });
            // Mono now and then loses the quit message of ExitThread; ask again until the loop ends.
            while (!m_ui.Join(1000))
            {
                context.MainForm.BeginInvoke(new Action(Application.ExitThread));
            }
            Thread.Sleep(100);
        }
    }
}
