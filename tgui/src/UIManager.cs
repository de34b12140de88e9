/*
 * Starts the program and wires its parts. init() builds them, hands MainForm its event handlers
 * and loads settings before Main runs the form's message loop. The big switch either stops the
 * service or pushes the form's settings into the capture, the sensor output and the service, then
 * registers callbacks and starts it. The service reports back through status, info and speed.
 * status keeps the shared running flag and the ActionProcessor's active state in step, and that
 * flag decides what the next switch click does. hotspot drives the Windows hosted network through
 * netsh.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using tglib;
using tglib.data;
using tgui.actions;
using tgui.data;
using tgui.forms;
using tgui.lang;

namespace tgui
{
    /// <summary>
    /// The program's start and controller: creates its parts and joins them to MainForm.
    /// </summary>
    public static class UIManager
    {
        internal static TGManager tgManager;
        internal static ScreenCapture screenCapture;
        private static SensorOutput sensorOutput;
        private static MainForm mainForm;
        private static ActionProcessor actionProcessor;
        // the service is started or connected
        private static bool running = false;

        [STAThread]
        public static void Main(String[] args)
        {
            Application.EnableVisualStyles();
            // The first command-line argument, if any, is the config path.
            Application.Run(init(args.Length > 0 ? args[0] : null));
        }

        // configPath: the .cfg file to load, or null for the last one saved
        internal static MainForm init(String configPath)
        {
            // init replaces every static part, so running is reset to match the new, stopped
            // service.
            running = false;
            tgManager = new TGManager();
            screenCapture = new ScreenCapture(tgManager);
            sensorOutput = new SensorOutput();
            actionProcessor = new ActionProcessor(tgManager, sensorOutput);
            mainForm = new MainForm();
            // The ActionProcessor shows calibration through the form, so the form is set once it
            // exists.
            actionProcessor.form = mainForm;

            mainForm.setBigSwitch_Click(bigSwitch_Click);
            mainForm.setFormClose(formClose);
            mainForm.setDynamicParams_Change(tgManager.setDynamicParams);
            mainForm.setGrabAction_Click(actionProcessor.grab);
            mainForm.setHotspot_Click(hotspot);
            mainForm.loadDefault(configPath);
            return mainForm;
        }

        public static ActionProcessor getActionProcessor()
        {
            return actionProcessor;
        }

        // starts the service with the form's settings, or stops it
        private static void bigSwitch_Click(object sender, EventArgs e)
        {
            // running is set only by status(), from the service's own reports. A click therefore
            // means stop only once the service has reported started or connected.
            if (running)
            {
                tgManager.stop();
                return;
            }
            // Settings are read fresh at each start, so edits in the form apply from the next
            // start. Capture and sensor output get them before the service starts pulling data.
            UISettings settings = mainForm.getSettings();
            screenCapture.start(settings);
            sensorOutput.start(settings);
            // Quality maps to 30 plus 10 per step: quality 5 gives 80.
            tgManager.setStaticParams(SharedConsts.VIDEO_FRAMES, settings.videoPort,
                settings.sensorType == UIConsts.SENSOR_NONE ? SharedConsts.SENSOR_NONE : SharedConsts.SENSOR_NORMAL,
                settings.sensorPort, 30 + 10 * settings.quality, settings.motionBoost, settings.fake3dMode, settings.forcedIP);
            tgManager.setDynamicParams(settings.sensorScale, settings.sensorOrder);
            tgManager.setInfoCallbacks(true, status, info, speed);
            // The service pulls data through these. Sensor updates go to SensorOutput, and frames
            // come from capture(), which returns null until the next frame is due.
            tgManager.setDataCallbacks(sensorOutput.update, screenCapture.capture);
            tgManager.start();
        }

        private static void formClose(object sender, EventArgs e)
        {
            // the form is gone when the service has stopped
            tgManager.setInfoCallbacks(false, null, null, null);
            // Callbacks are removed before the stop, so its status report has no handler to reach.
            tgManager.stop();
        }

        private static void status(int status)
        {
            // Both STARTED and CONNECTED count as running; only STOPPED clears it, and key actions
            // are enabled or disabled to match.
            running = status != DataBridge.STATUS_STOPPED;
            actionProcessor.setActive(running);
            // STARTED shows the transition state until a connection; any other status value leaves
            // the form as it is.
            switch (status)
            {
                case DataBridge.STATUS_STOPPED:
                    mainForm.setFormStopped();
                    break;
                case DataBridge.STATUS_STARTED:
                    mainForm.setFormTransition();
                    break;
                case DataBridge.STATUS_CONNECTED:
                    mainForm.setFormStarted();
                    break;
            }
        }

        private static void info(int level, int code, String msg)
        {
            // Every message goes to the debug level. INFO messages are also shown at the low
            // level, and ERROR or above at the high level; other levels appear only in debug.
            mainForm.message(UIConsts.MSG_LEVEL.DEBUG, msg);
            if (level == DataBridge.LEVEL_INFO)
            {
                mainForm.message(UIConsts.MSG_LEVEL.INFO_LOW, msg);
            }
            else if (level >= DataBridge.LEVEL_ERROR)
            {
                mainForm.message(UIConsts.MSG_LEVEL.INFO_HIGH, msg);
            }
        }

        private static void speed(int fps, int sps)
        {
            // The msgStats format takes fps as {0} and sps as {1}.
            mainForm.message(UIConsts.MSG_LEVEL.INFO_STATS, String.Format(Localisation.getInstance().getMsg("msgStats"), fps, sps));
        }

        private static void hotspot(bool active, String ssid, String pwd)
        {
            if (active)
            {
                // The network is started only if setting its ssid and key succeeded; each value is
                // wrapped in double quotes.
                if (netsh("wlan set hostednetwork mode=allow ssid=\"" + ssid + "\" key=\"" + pwd + "\""))
                {
                    netsh("wlan start hostednetwork");
                }
            }
            else
            {
                netsh("wlan stop hostednetwork");
            }
        }

        // runs netsh: its output to the low label, a failure to the high one
        private static bool netsh(String arguments)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo("netsh", arguments);
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.RedirectStandardOutput = true;
                startInfo.RedirectStandardError = true;
                Process process = Process.Start(startInfo);
                // Both streams are read to the end and joined, so one message shows everything
                // netsh printed.
                String output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                // A nonzero exit code counts as failure and returns false, which keeps hotspot
                // from starting the network.
                if (process.ExitCode != 0)
                {
                    mainForm.message(UIConsts.MSG_LEVEL.INFO_HIGH, Localisation.getInstance().getMsg("errHotspot") + output.Trim());
                    return false;
                }
                mainForm.message(UIConsts.MSG_LEVEL.INFO_LOW, output.Trim());
                return true;
            }
            catch (Exception)
            {
                // not e.Message: it can hold the command line, with the key
                mainForm.message(UIConsts.MSG_LEVEL.INFO_HIGH, Localisation.getInstance().getMsg("errHotspot") + Localisation.getInstance().getMsg("errNoNetsh"));
                return false;
            }
        }
    }
}
