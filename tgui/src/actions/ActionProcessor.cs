/*
 * Binds actions to keys and runs them. Registered as an application-wide message filter, it sees
 * each key press before the program's windows do. A press either completes a pending grab, storing
 * the key name as the binding, or, while active, fires the action bound to that key and consumes
 * the press. Actions change SensorOutput's yaw offset or pause flag, or send commands through
 * TGManager; the calibration actions step through lensValues and show the current one on the form.
 * UIManager sets the form and toggles active from the service status.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using tglib;
using tglib.data;
using tgui.data;
using tgui.forms;
using tgui.lang;

namespace tgui.actions
{
    /// <summary>
    /// Holds the key bindings of the actions. A binding button, clicked, waits for the next key
    /// pressed in any of the program's windows; while the service runs, a bound key fires its
    /// action.
    /// </summary>
    public class ActionProcessor : IMessageFilter
    {
        public enum ACTION
        {
            LEFT, RIGHT, IGNORE, SENSOR_RESET, CALIBRATE, MORE, LESS, LENS_RESET
        }

        public class ActionData
        {
            public String deviceId;
            public String actionName;
        }

        /// <summary>
        /// Windows message code for a key press; every other message passes through untouched.
        /// </summary>
        private const int WM_KEYDOWN = 0x100;
        private const String KEYBOARD = "keyboard";

        /// <summary>
        /// One binding per action: binding another key to an action replaces the old one. Two
        /// actions can share a key, and then only the first one found fires.
        /// </summary>
        private Dictionary<ACTION, ActionData> actions = new Dictionary<ACTION, ActionData>();
        private Button grabButton = null;
        private ACTION grabbedAction;
        private bool active = false;
        private TGManager tgManager;
        private SensorOutput sensorOutput;
        internal MainForm form;

        // lens parameters in command order (CMD_SCREEN_CENTER_X .. CMD_WARP_W), -1: not calibrating
        private int[] lensValues = { 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100 };
        /// <summary>
        /// Index into lensValues of the parameter being adjusted.
        /// </summary>
        private int calibrationStep = -1;

        internal ActionProcessor(TGManager tgManager, SensorOutput sensorOutput)
        {
            this.tgManager = tgManager;
            this.sensorOutput = sensorOutput;
            // Registered in the constructor, so the filter sees keys from the moment the processor
            // exists.
            Application.AddMessageFilter(this);
        }

        public ActionData getAction(ACTION action)
        {
            ActionData actionData;
            // Null when the action has no binding.
            return actions.TryGetValue(action, out actionData) ? actionData : null;
        }

        public void grabAction(Button button, ACTION action, String deviceId, String actionName)
        {
            // Replaces any earlier binding for the action and shows the bound name on the button.
            // Only bindings whose deviceId is "keyboard" are matched on key presses.
            actions[action] = new ActionData { deviceId = deviceId, actionName = actionName };
            button.Text = actionName;
        }

        // the next key pressed is bound to the button's action
        internal void grab(Button button, ACTION action)
        {
            // Only one grab waits at a time: a second call before a key press replaces the button
            // and action.
            this.grabButton = button;
            this.grabbedAction = action;
        }

        // the service runs (status started or connected) or has stopped
        internal void setActive(bool active)
        {
            this.active = active;
            if (!active)
            {
                // stopping closes the calibration window
                calibrationStep = -1;
            }
        }

        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg != WM_KEYDOWN)
            {
                return false;
            }
            // WParam holds the key code, named through the Keys enum: Keys.F5 gives "F5". The name
            // is compared as text with the stored names, and modifier keys play no part.
            String key = ((Keys)(int)m.WParam).ToString();
            if (grabButton != null)
            {
                grabAction(grabButton, grabbedAction, KEYBOARD, key);
                grabButton = null;
                // Returning true consumes the press, so the grabbing key neither reaches the
                // window nor fires an action.
                return true;
            }
            if (active)
            {
                // The bindings are scanned in dictionary order, and the first keyboard binding
                // with this name fires.
                foreach (KeyValuePair<ACTION, ActionData> binding in actions)
                {
                    if (binding.Value.deviceId == KEYBOARD && binding.Value.actionName == key)
                    {
                        fire(binding.Key);
                        return true;
                    }
                }
            }
            // Keys that complete no grab and fire nothing go on to the window as usual.
            return false;
        }

        internal void fire(ACTION action)
        {
            switch (action)
            {
                case ACTION.SENSOR_RESET:
                    tgManager.sendCmd(SharedConsts.CMD_SENSOR_RESET, 0);
                    // Clearing the offset undoes the LEFT and RIGHT turns, which move it in steps
                    // of 45.
                    sensorOutput.yawOffset = 0;
                    break;
                case ACTION.LEFT:
                    sensorOutput.yawOffset -= 45;
                    break;
                case ACTION.RIGHT:
                    sensorOutput.yawOffset += 45;
                    break;
                case ACTION.IGNORE:
                    // Each IGNORE press toggles the pause.
                    sensorOutput.paused = !sensorOutput.paused;
                    break;
                case ACTION.CALIBRATE:
                    // Each press moves to the next parameter: from -1 it shows index 0. After
                    // index 11 the step goes back to -1 and the display is hidden, so the
                    // thirteenth press ends calibration.
                    calibrationStep++;
                    if (calibrationStep < lensValues.Length)
                    {
                        showCalibration();
                    }
                    else
                    {
                        calibrationStep = -1;
                        form.calibration(UIConsts.MSG_LEVEL.CALIBRATION_OFF, null);
                    }
                    break;
                case ACTION.MORE:
                    changeLens(1);
                    break;
                case ACTION.LESS:
                    changeLens(-1);
                    break;
                case ACTION.LENS_RESET:
                    tgManager.sendCmd(SharedConsts.CMD_LENS_RESET, 0);
                    for (int i = 0; i < lensValues.Length; i++)
                    {
                        // The local values are reset to match, and the display is refreshed only
                        // when calibration is on.
                        lensValues[i] = 100;
                    }
                    if (calibrationStep >= 0)
                    {
                        showCalibration();
                    }
                    break;
            }
        }

        // changes the parameter being calibrated, never below 0
        private void changeLens(int change)
        {
            // MORE and LESS do nothing unless calibration is on.
            if (calibrationStep >= 0)
            {
                lensValues[calibrationStep] = Math.Max(0, lensValues[calibrationStep] + change);
                // The command code is offset by the step, so the lens commands follow lensValues'
                // order: step 2 sends CMD_SCREEN_CENTER_X + 2.
                tgManager.sendCmd(SharedConsts.CMD_SCREEN_CENTER_X + calibrationStep, lensValues[calibrationStep]);
                showCalibration();
            }
        }

        private void showCalibration()
        {
            // The label text comes from the messages lens0 to lens11, one per step.
            form.calibration(UIConsts.MSG_LEVEL.CALIBRATION_ON, Localisation.getInstance().getMsg("lens" + calibrationStep) + ": " + lensValues[calibrationStep]);
        }
    }
}
