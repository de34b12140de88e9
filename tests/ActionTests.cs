/*
 * Drives the key bindings and actions through the action processor, either by feeding keyboard
 * messages to its message filter as if typed in a window or by firing actions directly. The tests
 * check four things: a binding button takes exactly one key, bound keys send commands to a Phone
 * only while a session runs, the calibration window steps through its parameters, and left, right,
 * reset and ignore move the cursor as readings arrive. Tests that start a session with the big
 * switch stop it again and wait for the video port box to be enabled before returning.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using phone;
using tglib.data;
using tgui;
using tgui.actions;
using tgui.forms;
using Xunit;

namespace tests
{
    public class ActionTests
    {
        // a key pressed in one of the program's windows
        private static bool press(Keys key)
        {
            // 0x100 is the Windows WM_KEYDOWN message, with the key code as its wParam;
            // PreFilterMessage returns true when the processor consumed the key.
            Message message = Message.Create(IntPtr.Zero, 0x100, (IntPtr)key, IntPtr.Zero);
            return UIManager.getActionProcessor().PreFilterMessage(ref message);
        }

        private static String calibrationText(MainForm form)
        {
            // Null while the form holds no calibration window; otherwise the first control's text,
            // which reads as the parameter's name and value.
            LensCalibration window = App.field<LensCalibration>(form, "lensCalibration");
            return window == null ? null : window.Controls[0].Text;
        }

        [Fact]
        public void aClickedBindingButtonGrabsTheNextKeyAndOnlyThat()
        {
            MainForm form = App.start();

            // Clicking arms the button: the first key, F5, is consumed and becomes the binding,
            // while F6 right after is not consumed, so the grab ends after one key.
            App.click(form, "leftActionButton");
            Assert.True(press(Keys.F5));
            Assert.False(press(Keys.F6));

            // The new binding shows on the button and is stored in the processor as device and key
            // name.
            Assert.Equal("F5", App.find<Button>(form, "leftActionButton").Text);
            ActionProcessor.ActionData binding = UIManager.getActionProcessor().getAction(ActionProcessor.ACTION.LEFT);
            Assert.Equal(new[] { "keyboard", "F5" }, new[] { binding.deviceId, binding.actionName });
        }

        [Fact]
        public void boundKeysFireTheirActionsInASessionOnly()
        {
            MainForm form = App.start();
            // D4 is the default key of the sensor reset button, yet before a session it is not
            // consumed.
            Assert.False(press(Keys.D4));
            Thread[] worker = new Thread[1];
            Phone phone = App.phone(form, 0, worker);
            App.click(form, "bigSwitchButton");
            // Keys are pressed only once the phone has saved a frame, so the session is already
            // streaming.
            App.waitFor(() => phone.saved.Count >= 1);

            // With the default bindings D4 to D8 are sensor reset, calibrate, more, less and lens
            // reset. Each command reaches the phone as its code shifted left 24 bits plus its
            // value, so raising the first parameter from 100 to 101 sends the code plus 101.
            press(Keys.D4);
            App.waitFor(() => phone.commands.Contains(SharedConsts.CMD_SENSOR_RESET << 24));
            press(Keys.D5);
            Assert.Equal("Screen centre X: 100", calibrationText(form));
            press(Keys.D6);
            App.waitFor(() => phone.commands.Contains((SharedConsts.CMD_SCREEN_CENTER_X << 24) + 101));
            Assert.Equal("Screen centre X: 101", calibrationText(form));
            press(Keys.D7);
            App.waitFor(() => phone.commands.Contains((SharedConsts.CMD_SCREEN_CENTER_X << 24) + 100));
            press(Keys.D8);
            App.waitFor(() => phone.commands.Contains(SharedConsts.CMD_LENS_RESET << 24));

            // stopping closes the calibration window
            App.click(form, "bigSwitchButton");
            App.waitFor(() => App.find<TextBox>(form, "videoPortTextBox").Enabled);
            Assert.Null(calibrationText(form));
            // The phone asks for frames until the server ends, and its thread finishes within five
            // seconds of the stop.
            Assert.True(worker[0].Join(5000));
        }

        [Fact]
        public void calibrationStepsThroughTheTwelveParametersNeverBelowZero()
        {
            MainForm form = App.start();
            ActionProcessor actions = UIManager.getActionProcessor();

            // One CALIBRATE opens the window at its first parameter, 100; 100 steps down reach 0
            // and the 101st leaves it there. After the reset, eleven more CALIBRATE calls reach
            // the twelfth parameter, and the thirteenth closes the window.
            actions.fire(ActionProcessor.ACTION.CALIBRATE);
            for (int i = 0; i < 101; i++)
            {
                actions.fire(ActionProcessor.ACTION.LESS);
            }
            Assert.Equal("Screen centre X: 0", calibrationText(form));
            actions.fire(ActionProcessor.ACTION.LENS_RESET);
            Assert.Equal("Screen centre X: 100", calibrationText(form));
            for (int i = 0; i < 11; i++)
            {
                actions.fire(ActionProcessor.ACTION.CALIBRATE);
            }
            Assert.Equal("Warp W: 100", calibrationText(form));
            actions.fire(ActionProcessor.ACTION.CALIBRATE);
            Assert.Null(calibrationText(form));
        }

        [Fact]
        public void leftRightResetAndIgnoreSteerTheOutput()
        {
            MainForm form = App.start();
            App.newPorts(form);
            App.click(form, "bigSwitchButton");
            ActionProcessor actions = UIManager.getActionProcessor();
            Cursor.Position = new Point(600, 400);
            // The first reading is the reference: the cursor moves by the change between readings,
            // not by their values.
            SensorOutputTests.sensor(0, 0, 0);

            // RIGHT shifts the cursor 450 pixels, from 600 to 1050; two LEFTs end 450 below the
            // start at 150; SENSOR_RESET brings it back to 600.
            actions.fire(ActionProcessor.ACTION.RIGHT);
            SensorOutputTests.sensor(0, 0, 0);
            Assert.Equal(1050, Cursor.Position.X);
            actions.fire(ActionProcessor.ACTION.LEFT);
            actions.fire(ActionProcessor.ACTION.LEFT);
            SensorOutputTests.sensor(0, 0, 0);
            Assert.Equal(150, Cursor.Position.X);
            actions.fire(ActionProcessor.ACTION.SENSOR_RESET);
            SensorOutputTests.sensor(0, 0, 0);
            Assert.Equal(600, Cursor.Position.X);

            // While ignored, a yaw of 20 leaves the cursor at 600. After the second IGNORE, the
            // readings 20 and 21 together move it only 10 pixels, the one degree between them, so
            // the jump to 20 made while ignored is never applied.
            actions.fire(ActionProcessor.ACTION.IGNORE);
            SensorOutputTests.sensor(20, 0, 0);
            Assert.Equal(600, Cursor.Position.X);
            actions.fire(ActionProcessor.ACTION.IGNORE);
            SensorOutputTests.sensor(20, 0, 0);
            SensorOutputTests.sensor(21, 0, 0);
            Assert.Equal(610, Cursor.Position.X);
            App.click(form, "bigSwitchButton");
            App.waitFor(() => App.find<TextBox>(form, "videoPortTextBox").Enabled);
        }
    }
}
