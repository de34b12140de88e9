/*
 * Builds a fixed dialog whose single centred label shows the assembly's name and version, read
 * from its metadata when the box is constructed.
 */
using System.Drawing;
using System.Windows.Forms;

namespace tgui.forms
{
    /// <summary>
    /// Shows the program's name and version.
    /// </summary>
    public class AboutBox : Form
    {
        public AboutBox()
        {
            Label label = new Label();
            label.Text = typeof(AboutBox).Assembly.GetName().Name + " " + typeof(AboutBox).Assembly.GetName().Version;
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.Dock = DockStyle.Fill;
            this.Controls.Add(label);
            this.Text = "About";
            // The label fills the client area, so the text sits in the middle of the 260x80 box.
            this.ClientSize = new Size(260, 80);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
