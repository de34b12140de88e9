/*
 * A small tool window with one large label that shows the lens parameter being adjusted. init
 * places it and sets whether it stays on top, and setText changes the label through UIThread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace tgui.forms
{
    /// <summary>
    /// Shows the lens parameter being calibrated, as "name: value".
    /// </summary>
    public class LensCalibration : Form
    {
        private Label label = new Label();

        public LensCalibration()
        {
            this.label.Font = new Font(FontFamily.GenericSansSerif, 16);
            this.label.TextAlign = ContentAlignment.MiddleCenter;
            this.label.Dock = DockStyle.Fill;
            this.Controls.Add(this.label);
            this.Text = "Lens calibration";
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.ClientSize = new Size(320, 60);
        }

        // centred on the primary screen
        internal void init(bool topMost)
        {
            Rectangle screen = Screen.PrimaryScreen.Bounds;
            // A manual start position makes the Location below take effect. On a 1920x1080 screen
            // a 320x60 client area puts it near 800,510, a little less because Width and Height
            // include the frame.
            this.StartPosition = FormStartPosition.Manual;
            this.Location = new Point(screen.X + (screen.Width - this.Width) / 2, screen.Y + (screen.Height - this.Height) / 2);
            this.TopMost = topMost;
        }

        internal void setText(String text)
        {
            // The new text is set inside the delegate passed to UIThread rather than on the label
            // directly.
            this.UIThread(delegate
            {
                this.label.Text = text;
            });
        }
    }
}
