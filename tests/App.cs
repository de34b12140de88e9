using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using phone;
using tgui;
using tgui.forms;
using tgui.Properties;
using Xunit;

// the program's parts are static (UIManager): one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    /// <summary>
    /// The program as UIManager joins it, and the phone stand-in on loopback.
    /// </summary>
    internal static class App
    {
        private static int nextPort = 27000;

        // started with no config file remembered
        internal static MainForm start(String configPath = null)
        {
            Settings.Default.configFile = "";
            return UIManager.init(configPath);
        }

        internal static T find<T>(Form form, String name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        internal static T field<T>(Object owner, String name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        // raises a control's event as a user would (OnClick, OnMouseEnter...)
        internal static void raise(Control control, String method, EventArgs args = null)
        {
            control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { (args ?? EventArgs.Empty).GetType() }, null)
                .Invoke(control, new Object[] { args ?? EventArgs.Empty });
        }

        internal static void click(MainForm form, String name)
        {
            raise(find<Control>(form, name), "OnClick");
        }

        // new ports in the form's boxes
        internal static void newPorts(MainForm form)
        {
            find<TextBox>(form, "videoPortTextBox").Text = (nextPort += 2).ToString();
            find<TextBox>(form, "sensorPortTextBox").Text = (nextPort + 1).ToString();
        }

        // a phone on the form's ports (new ones), listening when this returns
        internal static Phone phone(MainForm form, int frames, Thread[] worker, bool announce = true, params float[][] angles)
        {
            newPorts(form);
            Phone phone = new Phone { videoPort = nextPort, sensorPort = nextPort + 1, width = 400, height = 240, frames = frames, announce = announce,
                output = Path.Combine(Path.GetTempPath(), "tgphone" + nextPort) };
            if (angles.Length > 0)
            {
                phone.angles.Clear();
                phone.angles.AddRange(angles);
            }
            worker[0] = new Thread(phone.run) { IsBackground = true };
            worker[0].Start();
            Thread.Sleep(300);
            return phone;
        }

        internal static void waitFor(Func<bool> condition, int seconds = 20)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed.TotalSeconds < seconds)
            {
                Thread.Sleep(50);
            }
            Assert.True(condition(), "not reached in " + seconds + " s");
        }
    }
}
