/*
 * Checks the main window's controls against the settings they stand for. It covers the defaults on
 * opening, a full save and load through the form's JSON text, and loading a config file at start
 * and saving back over it. It also covers how getSettings turns controls into numbers and repairs
 * bad ones, the axis-order boxes that refuse a shared axis, the hover help, the debug console with
 * its log file, and the about box. Every test begins with App.start and reaches controls by their
 * names, so renaming a control breaks these tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using tgui.actions;
using tgui.data;
using tgui.forms;
using tgui.lang;
using tgui.Properties;
using Xunit;

namespace tests
{
    public class FormTests
    {
        /// <summary>
        /// The eight binding buttons, in the order of their default keys D1 to D8, as the first
        /// test checks.
        /// </summary>
        private static readonly String[] bindingButtons = { "leftActionButton", "rightActionButton", "ignoreActionButton", "sensorResetActionButton",
            "calibrateActionButton", "moreActionButton", "lessActionButton", "lensResetActionButton" };

        [Fact]
        public void theWindowOpensFilledWithItsDefaults()
        {
            MainForm form = App.start();

            // Item counts of the boxes in the order listed: three fake 3D choices, seven
            // qualities, four capture modes, four entries in each axis-order box and eight sensor
            // types.
            Assert.Equal(new[] { 3, 7, 4, 4, 4, 4, 8 }, new[] { "fake3DComboBox", "qualityComboBox", "captureModeComboBox", "orderYawComboBox",
                "orderPitchComboBox", "orderRollComboBox", "sensorTypeComboBox" }.Select(name => App.find<ComboBox>(form, name).Items.Count));
            Assert.Equal(new[] { "7777", "5555", "60" }, new[] { "videoPortTextBox", "sensorPortTextBox", "maxFrameRateTextBox" }
                .Select(name => App.find<TextBox>(form, name).Text));
            Assert.Equal(new[] { "D1", "D2", "D3", "D4", "D5", "D6", "D7", "D8" }, bindingButtons.Select(name => App.find<Button>(form, name).Text));
        }

        [Fact]
        public void aConfigRoundTripRestoresEveryControlAndBinding()
        {
            MainForm form = App.start();
            // Every control is moved off its default so that a field the JSON drops or mixes up
            // shows in the final comparison.
            App.find<TextBox>(form, "videoPortTextBox").Text = "7001";
            App.find<TextBox>(form, "sensorPortTextBox").Text = "7002";
            App.find<TextBox>(form, "hotspotSsidTextBox").Text = "tgnet";
            App.find<TextBox>(form, "hotspotPwdTextBox").Text = "secret123";
            App.find<CheckBox>(form, "forcedIPCheckBox").Checked = true;
            App.find<TextBox>(form, "forcedIPTextBox").Text = "127.0.0.1";
            App.find<ComboBox>(form, "fake3DComboBox").SelectedIndex = 2;
            App.find<CheckBox>(form, "motionBoostCheckBox").Checked = false;
            App.find<ComboBox>(form, "qualityComboBox").SelectedIndex = 6;
            App.find<ComboBox>(form, "captureModeComboBox").SelectedIndex = 3;
            App.find<CheckBox>(form, "captureCursorCheckBox").Checked = true;
            App.find<CheckBox>(form, "fastResamplingCheckBox").Checked = true;
            App.find<TextBox>(form, "maxFrameRateTextBox").Text = "30";
            App.find<TrackBar>(form, "borderFixTrackBar").Value = 7;
            App.find<ComboBox>(form, "sensorTypeComboBox").SelectedIndex = 3;
            App.find<CheckBox>(form, "trackIRFixCheckBox").Checked = true;
            App.find<ComboBox>(form, "orderYawComboBox").SelectedIndex = 2;
            App.find<ComboBox>(form, "orderPitchComboBox").SelectedIndex = 0;
            App.find<TrackBar>(form, "scaleYawTrackBar").Value = 40;
            App.find<TrackBar>(form, "scalePitchTrackBar").Value = 50;
            App.find<TrackBar>(form, "scaleRollTrackBar").Value = 60;
            App.find<CheckBox>(form, "invertYawCheckBox").Checked = true;
            App.find<CheckBox>(form, "invertRollCheckBox").Checked = true;
            // Binds LEFT straight through the processor, with the device and key a grabbed key
            // would give.
            UIManagerActions().grabAction(App.find<Button>(form, "leftActionButton"), ActionProcessor.ACTION.LEFT, "keyboard", "F5");
            String saved = form.serialiseJson();

            MainForm loaded = App.start();
            // A second form still holds the defaults, so the equality after loading comes from the
            // load and not from both forms starting alike.
            Assert.NotEqual(saved, loaded.serialiseJson());
            loaded.deserialiseJson(saved);

            Assert.Equal(saved, loaded.serialiseJson());
            // The loaded binding reaches the button's text too, not only the processor.
            Assert.Equal("F5", App.find<Button>(loaded, "leftActionButton").Text);
        }

        [Fact]
        public void theStartLoadsTheGivenConfigOrTheLastSavedAndSaysSo()
        {
            MainForm form = App.start();
            App.find<TextBox>(form, "videoPortTextBox").Text = "7100";
            // GetTempFileName creates an empty file; the added extension gives another path, which
            // WriteAllText then creates.
            String path = Path.GetTempFileName() + ".cfg";
            File.WriteAllText(path, form.serialiseJson());

            // Starting with a path loads that file and names it in the low notification.
            form = App.start(path);
            Assert.Equal("7100", App.find<TextBox>(form, "videoPortTextBox").Text);
            Assert.Equal("Loaded " + path, App.find<Label>(form, "notificationLowLabel").Text);

            // File > Save writes over it, and the next start loads it again
            App.find<TextBox>(form, "videoPortTextBox").Text = "7200";
            App.field<ToolStripMenuItem>(form, "saveToolStripMenuItem").PerformClick();
            Assert.Equal("Saved " + path, App.find<Label>(form, "notificationLowLabel").Text);
            // Starting with no path falls back to the file recorded in
            // Settings.Default.configFile, which the save set to this path, so the 7200 comes
            // back.
            form = tgui.UIManager.init(null);
            Assert.Equal("7200", App.find<TextBox>(form, "videoPortTextBox").Text);
            Assert.Equal(path, Settings.Default.configFile);
        }

        [Fact]
        public void getSettingsCarriesInversionInTheSignAndFallsBackOnBadNumbers()
        {
            MainForm form = App.start();
            // The inversion box turns the yaw scale of 40 into -40 in sensorScale, while pitch
            // keeps its 25.
            App.find<TrackBar>(form, "scaleYawTrackBar").Value = 40;
            App.find<CheckBox>(form, "invertYawCheckBox").Checked = true;
            App.find<TrackBar>(form, "scalePitchTrackBar").Value = 25;
            App.find<ComboBox>(form, "orderRollComboBox").SelectedIndex = 3;
            // The video port cannot be parsed, so it falls back to 7777 and is written back into
            // its box. The frame rate falls back to 60, with a notice naming the max frame rate.
            App.find<TextBox>(form, "videoPortTextBox").Text = "abc";
            App.find<TextBox>(form, "maxFrameRateTextBox").Text = "fast";

            UISettings settings = form.getSettings();

            Assert.Equal(new[] { -40, 25, 0 }, settings.sensorScale);
            // The order array holds each axis box's selected index, with roll set to 3 just above.
            Assert.Equal(new[] { 0, 1, 3 }, settings.sensorOrder);
            Assert.Equal(7777, settings.videoPort);
            Assert.Equal("7777", App.find<TextBox>(form, "videoPortTextBox").Text);
            Assert.Equal(60, settings.maxFps);
            Assert.Contains("max frame rate", App.find<Label>(form, "notificationLowLabel").Text);
        }

        [Fact]
        public void anAxisAlreadyUsedPushesTheOtherBoxToOff()
        {
            MainForm form = App.start();

            // Pitch takes index 0. Yaw ends at 3, the off entry of the test's name, and roll keeps
            // 2, so only the box that shared the taken axis is moved.
            App.find<ComboBox>(form, "orderPitchComboBox").SelectedIndex = 0;

            Assert.Equal(new[] { 3, 0, 2 }, new[] { "orderYawComboBox", "orderPitchComboBox", "orderRollComboBox" }
                .Select(name => App.find<ComboBox>(form, name).SelectedIndex));
        }

        [Fact]
        public void hoveringAControlShowsItsHelpAndLeavingShowsTheHoverMessage()
        {
            MainForm form = App.start();
            Label help = App.find<Label>(form, "helpLabel");

            // The label beside the box shows the same help as the box itself; leaving restores the
            // general hover message.
            App.raise(App.find<Control>(form, "videoPortTextBox"), "OnMouseEnter");
            Assert.Contains("Port of the video connection", help.Text);
            App.raise(App.find<Control>(form, "videoPortLabel"), "OnMouseEnter");
            Assert.Contains("Port of the video connection", help.Text);
            App.raise(App.find<Control>(form, "videoPortTextBox"), "OnMouseLeave");
            Assert.Equal(Localisation.getInstance().getHelp("hoverMessage"), help.Text);
        }

        [Fact]
        public void theConsoleIconTogglesTheDebugConsoleThatShowsAndLogsDebugMessages()
        {
            MainForm form = App.start();
            String log = Path.Combine(Environment.CurrentDirectory, "debug.log");
            File.Delete(log);

            App.click(form, "consoleImage");
            DebugForm console = App.field<DebugForm>(form, "debugConsole");
            // from the library's thread to the shown window, while the window's thread waits for it
            form.Show();
            Thread library = new Thread(() => form.message(UIConsts.MSG_LEVEL.DEBUG, "first")) { IsBackground = true };
            library.Start();
            // The window's thread is blocked in Join here. message still returns within five
            // seconds, so it does not wait for that thread, and DoEvents then runs what it queued
            // so the console shows the text.
            Assert.True(library.Join(5000));
            Application.DoEvents();
            Assert.Contains("first", console.console.Text);
            // The second click closes and disposes the console. The log's last line then ends in
            // ':first', so "second", sent after closing, was not written after it.
            App.click(form, "consoleImage");
            Assert.True(console.IsDisposed);
            form.message(UIConsts.MSG_LEVEL.DEBUG, "second");
            form.setFormStopped();

            Assert.EndsWith(":first", File.ReadAllText(log).Trim());
        }

        [Fact]
        public void aboutShowsTheProgramsNameAndVersion()
        {
            MainForm form = App.start();

            App.field<ToolStripMenuItem>(form, "aboutToolStripMenuItem1").PerformClick();

            // The newest open AboutBox is the one just opened; it is closed so it does not stay
            // open into later tests.
            AboutBox about = Application.OpenForms.OfType<AboutBox>().Last();
            Assert.Equal("tgui 1.0.0.0", about.Controls[0].Text);
            about.Close();
        }

        /// <summary>
        /// Short path to the action processor held by UIManager.
        /// </summary>
        private static ActionProcessor UIManagerActions()
        {
            return tgui.UIManager.getActionProcessor();
        }
    }
}
