using System.Drawing;
using System.Windows.Forms;

namespace tgui.forms
{
    /// <summary>
    /// The debug console: MainForm appends every debug-level message to it while it is open.
    /// </summary>
    public class DebugForm : Form
    {
        public TextBox console;

        public DebugForm()
        {
            this.console = new TextBox();
            this.console.Multiline = true;
            this.console.ReadOnly = true;
            this.console.ScrollBars = ScrollBars.Vertical;
            this.console.Dock = DockStyle.Fill;
            this.Controls.Add(this.console);
            this.Text = "Debug console";
            this.ClientSize = new Size(600, 300);
        }
    }
}
