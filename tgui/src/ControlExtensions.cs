using System.Windows.Forms;

namespace tgui
{
    internal static class ControlExtensions
    {
        /// <summary>
        /// Runs code on the thread that owns the control: through Invoke from another thread.
        /// </summary>
        internal static void UIThread(this Control control, MethodInvoker code)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(code);
            }
            else
            {
                code();
            }
        }
    }
}
