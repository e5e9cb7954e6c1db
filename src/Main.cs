/*
 * Hosts the invisible form that AgentContext keeps as its main form, with zero opacity, no taskbar
 * button, and a size set by Display to the combined size of all screens. User and Task Manager
 * closes are turned into a hide, so the form, and with it the application context, stays alive. A
 * system time change sets sleepSignal.
 */
using SAMQ2.Agent.Common;
using System;
using System.Windows.Forms;

namespace SAMQ2.Agent
{
    public partial class Main : Form
    {
        public Main()
        {
            InitializeComponent();
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createParams = base.CreateParams;
                // Adds extended style bit 128 to whatever the base params hold, each time the
                // window handle is created.
                createParams.ExStyle |= 128;
                return createParams;
            }
        }

        private void Main_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Other close reasons, such as Windows shutdown or an Application.Exit call, let the
            // form close normally.
            if (e.CloseReason != CloseReason.UserClosing && e.CloseReason != CloseReason.TaskManagerClosing)
            {
                return;
            }
            e.Cancel = true;
            Hide();
        }

        private void Main_Load(object sender, EventArgs e)
        {
            Display();
            Microsoft.Win32.SystemEvents.TimeChanged += time_Changed;
        }

        public void Display()
        {
            try
            {
                // Widths and heights of all screens are summed whatever the layout, and the
                // location is the smallest X and Y, never above 0. Two 1920x1080 screens, one at X
                // -1920, give 3840x2160 at (-1920, 0). Location is set after CenterToScreen and
                // overrides it, and any exception is only logged.
                int totalWidth = 0;
                int totalHeight = 0;
                int minX = 0;
                int minY = 0;
                int negativeXWidth = 0;
                int negativeYHeight = 0;
                Screen[] allScreens = Screen.AllScreens;
                foreach (Screen screen in allScreens)
                {
                    totalWidth += screen.Bounds.Width;
                    totalHeight += screen.Bounds.Height;
                    if (minX > screen.Bounds.X)
                    {
                        minX = screen.Bounds.X;
                    }
                    if (minY > screen.Bounds.Y)
                    {
                        minY = screen.Bounds.Y;
                    }
                    if (screen.Bounds.X < 0)
                    {
                        negativeXWidth += screen.Bounds.Width;
                    }
                    if (screen.Bounds.Y < 0)
                    {
                        negativeYHeight += screen.Bounds.Height;
                    }
                }
                Width = totalWidth;
                Height = totalHeight;
                CenterToScreen();
                Location = new System.Drawing.Point(minX, minY);
            }
            catch (System.Exception ex)
            {
                NLog.LogManager.GetCurrentClassLogger().Trace("Main Display Exception : " + ex.Message);
            }
        }

        private void time_Changed(object sender, System.EventArgs e)
        {
            GlobalParam.shared.sleepSignal.Set();
        }
    }
}
