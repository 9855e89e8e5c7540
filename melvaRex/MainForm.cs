/*
 * A window that polls on a timer: each tick has Parameters read from the address typed in txtIp
 * and shows its text. The Send button passes the command box's text to Robot.ControlRobot for the
 * same address and shows "Sent" only when the call returns 1.
 */
using System.Windows.Forms;
using proGarnorexMB;

namespace melvaRex
{
    /// <summary>
    /// Main window: polls the robot's status at the IP typed in its box and sends it typed commands.
    /// </summary>
    class MainForm : Form
    {
        private TextBox txtIp = new TextBox { Left = 10, Top = 10, Width = 200 };
        private TextBox txtStatus = new TextBox { Left = 10, Top = 40, Width = 360, Height = 420, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
        private TextBox txtCommand = new TextBox { Left = 10, Top = 470, Width = 200 };
        private Button btnSend = new Button { Left = 220, Top = 468, Text = "Send" };
        private Label lblResult = new Label { Left = 300, Top = 472 };
        /// <summary>
        /// A Windows Forms timer ticks on the UI thread, so the window stays unresponsive until
        /// each read returns.
        /// </summary>
        private Timer pollTimer = new Timer { Interval = Config.intPollingInterval };
        private Parameters parameters = new Parameters();
        private Robot robot = new Robot();

        public MainForm()
        {
            Text = "melvaRex";
            Width = 400;
            Height = 540;
            Controls.AddRange(new Control[] { txtIp, txtStatus, txtCommand, btnSend, lblResult });
            pollTimer.Tick += (sender, e) =>
            {
                // The address is read from the box again on every tick, so a change takes effect
                // at the next poll. The same Parameters object is reused, and the tests show it
                // keeps its earlier values when nothing answers.
                parameters.GetParameters(txtIp.Text, Config.intModbusPort);
                txtStatus.Text = parameters.ToString();
            };
            btnSend.Click += (sender, e) =>
                lblResult.Text = robot.ControlRobot(txtCommand.Text, txtIp.Text, Config.lngRobotPort) == 1 ? "Sent" : "Not sent";
            pollTimer.Start();
        }
    }
}
