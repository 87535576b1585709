using System.Windows.Forms;

namespace MrRobot
{
    /// <summary>
    /// The debug log window, one line per message. It is built hidden; Show, Hide and Close are
    /// the Form's own.
    /// </summary>
    public class LoggerForm : Form
    {
        private ListBox Lines = new ListBox();

        public LoggerForm()
        {
            Text = "Debug log";
            Width = 480;
            Height = 320;
            Lines.Dock = DockStyle.Fill;
            Controls.Add(Lines);
        }

        public void LogInfo(string Format, params object[] Args)
        {
            Lines.Items.Add(string.Format(Format, Args));
        }

        public void Clear()
        {
            Lines.Items.Clear();
        }
    }
}
