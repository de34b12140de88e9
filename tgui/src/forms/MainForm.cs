/*
 * Holds the main settings window: it gathers network, video capture, sensor and key-binding
 * choices, saves and loads them as a flat JSON map of strings, and hands them out through
 * getSettings and a set of registered callbacks. Outside code plugs in behaviour with the set...
 * methods, then drives the form's look through setFormTransition, setFormStarted and
 * setFormStopped, which lock and unlock the controls in disableWhileRunning and enableOnCondition.
 * Sensor order, inversion and scale changes all pass through sensorValuesChanged, which keeps the
 * axis order indexes distinct and starts a single debounce thread that later calls the params
 * callback on the UI thread. message sends text to one of three labels, or, while the debug
 * console is open, to a log file and the console window under a lock it shares with the console
 * toggle. loadDefault applies built-in keyboard bindings before it reads a config file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using tgui.lang;
using tgui.data;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.Globalization;
using tgui.actions;
using Newtonsoft.Json;
using tgui.Properties;
using System.IO;
using System.Drawing;

namespace tgui.forms
{
    /// <summary>
    /// Most entry points that may be called from another thread (serialiseJson, deserialiseJson,
    /// the setForm state methods, message) route their control work through UIThread. getSettings
    /// reads and writes controls directly, so it must run on the UI thread, which is how
    /// delayedParamsChangeCallback calls it.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Set by setDynamicParams_Change. While it is null, sensor control changes start no
        /// debounce thread, so nothing is pushed to the sensor side.
        /// </summary>
        private ParamsChange paramsChangeCallback;
        /// <summary>
        /// Set by setGrabAction_Click. While it is null, clicks on the action buttons do nothing.
        /// </summary>
        private GrabAction grabActionCallback;
        /// <summary>
        /// Non-null only while a calibration window exists. calibration creates it on
        /// CALIBRATION_ON, and both CALIBRATION_OFF and setFormStopped dispose it and set it back
        /// to null.
        /// </summary>
        private LensCalibration lensCalibration;
        /// <summary>
        /// While it is null, toggling the hotspot check box neither notifies anyone nor locks the
        /// SSID and password boxes.
        /// </summary>
        private HotspotActivity hotspotCallback;

        /// <summary>
        /// Controls locked while the service is starting or running. They are re-enabled when it
        /// stops.
        /// </summary>
        private LinkedList<Control> disableWhileRunning = new LinkedList<Control>();
        private LinkedList<Control> hoveringHelp = new LinkedList<Control>();
        /// <summary>
        /// Controls whose enabled state depends on another control. They are re-evaluated after
        /// every start, stop or transition change.
        /// </summary>
        private LinkedList<ControlCondition> enableOnCondition = new LinkedList<ControlCondition>();

        /// <summary>
        /// Both dialogs are reused across clicks, so the filter and extension set in the
        /// constructor stay in place. Each one also starts from its last chosen file unless the
        /// click handler overrides that.
        /// </summary>
        private OpenFileDialog openFileDialog = new OpenFileDialog();
        private SaveFileDialog saveFileDialog = new SaveFileDialog();

        /// <summary>
        /// The second argument is the state the form wants overall. The delegate decides the final
        /// Enabled value for the control it is given.
        /// </summary>
        internal delegate void EnableOnCondition(Control control, Boolean enable);
        /// <summary>
        /// Pairs a control with the rule that decides its enabled state, for the start, stop and
        /// transition passes.
        /// </summary>
        private struct ControlCondition
        {
            internal Control control;
            internal EnableOnCondition conditionDelegate;
        }

        /// <summary>
        /// The form always passes the current SSID and password box text, so the null defaults are
        /// never used from here.
        /// </summary>
        internal delegate void HotspotActivity(Boolean active, String ssid = null, String pwd = null);
        /// <summary>
        /// sensorScale holds one signed scale per axis (yaw, pitch, roll), and 0 means the axis is
        /// unused. sensorOrder holds the matching order indexes.
        /// </summary>
        public delegate void ParamsChange(int[] sensorScale, int[] sensorOrder);
        /// <summary>
        /// Receives the button that was clicked and the action it stands for, so the callback knows
        /// which binding to capture.
        /// </summary>
        internal delegate void GrabAction(Button button, ActionProcessor.ACTION action);

        /// <summary>
        /// Open only from the first debug message until the next setFormStopped. message writes to
        /// it only while holding the debug console lock.
        /// </summary>
        private StreamWriter debugWriter = null;
        /// <summary>
        /// Null while the console is closed. The instance also serves as the lock object that
        /// message and consoleImage_Click share.
        /// </summary>
        private DebugForm debugConsole = null;
        /// <summary>
        /// Non-null only while a debounced sensor update is pending.
        /// </summary>
        private Thread delayedSensorParamsUpdateThread = null;

        /// <summary>
        /// The order matters. The controls must exist before the lists and help hooks refer to
        /// them, and the default SelectedIndex assignments below fire their change handlers, which
        /// read other controls.
        /// </summary>
        public MainForm()
        {
            // Creates every control and wires the designer events. Nothing above this call may
            // touch a control.
            InitializeComponent();

            // the list of controls that will be inactive while acquiring commands
            disableWhileRunning.AddLast(videoPortTextBox);
            disableWhileRunning.AddLast(sensorPortTextBox);
            disableWhileRunning.AddLast(wifiHotspotCheckBox);
            disableWhileRunning.AddLast(hotspotSsidTextBox);
            disableWhileRunning.AddLast(hotspotPwdTextBox);
            disableWhileRunning.AddLast(captureCursorCheckBox);
            disableWhileRunning.AddLast(fastResamplingCheckBox);
            disableWhileRunning.AddLast(fake3DComboBox);
            disableWhileRunning.AddLast(captureModeComboBox);
            disableWhileRunning.AddLast(borderFixTrackBar);
            disableWhileRunning.AddLast(qualityComboBox);
            disableWhileRunning.AddLast(maxFrameRateTextBox);
            disableWhileRunning.AddLast(sensorTypeComboBox);
            disableWhileRunning.AddLast(trackIRFixCheckBox);
            disableWhileRunning.AddLast(leftActionButton);
            disableWhileRunning.AddLast(rightActionButton);
            disableWhileRunning.AddLast(ignoreActionButton);
            disableWhileRunning.AddLast(sensorResetActionButton);
            disableWhileRunning.AddLast(calibrateActionButton);
            disableWhileRunning.AddLast(moreActionButton);
            disableWhileRunning.AddLast(lessActionButton);
            disableWhileRunning.AddLast(lensResetActionButton);
            disableWhileRunning.AddLast(motionBoostCheckBox);
            
            // setting help for every control on panel
            setControlsHelp(this);

            // setting the list of linked controls that depend on another control state
            enableOnCondition.AddLast(new ControlCondition { control = hotspotSsidTextBox, conditionDelegate = EnableConditionally });
            enableOnCondition.AddLast(new ControlCondition { control = hotspotPwdTextBox, conditionDelegate = EnableConditionally });
            // EnableConditionally picks its rule by comparing the control reference, so any
            // control added here also needs a matching branch there. Otherwise it keeps whatever
            // state the blanket passes give it.
            enableOnCondition.AddLast(new ControlCondition { control = trackIRFixCheckBox, conditionDelegate = EnableConditionally });
            enableOnCondition.AddLast(new ControlCondition { control = forcedIPTextBox, conditionDelegate = EnableConditionally });

            // default values needed for calculations of combobox indexes
            orderYawComboBox.SelectedIndex = 0;
            // Yaw 0, pitch 1 and roll 2 are distinct, so the collision checks in
            // sensorValuesChanged move no box. paramsChangeCallback is still null here, so no
            // debounce thread starts either.
            orderPitchComboBox.SelectedIndex = 1;
            orderRollComboBox.SelectedIndex = 2;
            // This fires sensorTypeComboBox_SelectedIndexChanged, which sets trackIRFixCheckBox's
            // initial enabled state from the selected sensor type.
            sensorTypeComboBox.SelectedIndex = 0;
            // The quality combo has seven items, and index 3 is the fourth.
            qualityComboBox.SelectedIndex = 3;
            captureModeComboBox.SelectedIndex = 0;
            fake3DComboBox.SelectedIndex = 0;
            // motionBoost is stored as "1" or "0" like the other check boxes, and this default
            // matches the designer setting.
            motionBoostCheckBox.Checked = true;

            // When the user types a name with no extension, the dialog appends DefaultExt, so
            // "settings" is saved as "settings.cfg".
            this.saveFileDialog.DefaultExt = "cfg";
            this.saveFileDialog.Filter = "Config files (*.cfg)|*.cfg|All files (*.*)|*.*";
            this.openFileDialog.DefaultExt = "cfg";
            this.openFileDialog.Filter = "Config files (*.cfg)|*.cfg|All files (*.*)|*.*";
            // Save stays disabled until a path is known from a load or a Save As.
            // updateLastFilePath then enables it.
            saveToolStripMenuItem.Enabled = false;// nothing to save
        }

        // recursivelly go through each form element and apply the help event methods on it
        private void setControlsHelp(Control control)
        {
            // Hooks every control, including group boxes and their children, so the help text
            // follows the mouse at any depth.
            foreach (Control element in control.Controls.Cast<Control>())
            {
                // for each UI element set the proper "on" callback
                element.MouseEnter += mouseEnter;
                element.MouseLeave += mouseLeave;

                // Runs once, from the constructor, so only controls present after
                // InitializeComponent get the help hooks. The recursion goes as deep as the
                // controls are nested.
                if (element.Controls.Count > 0)
                {
                    setControlsHelp(element);
                }
            }
        }

        /// <summary>
        /// Applies each dependent control's own rule. enable is the state the form wants overall,
        /// and each rule can only narrow it to false.
        /// </summary>
        private void EnableConditionally(Control control, Boolean enable)
        {
            // enabling or not control states based on other control state
            if (control == hotspotSsidTextBox)
            {
                // A checked hotspot forces the box off whatever enable says, so the SSID cannot be
                // edited while the hotspot is on.
                if (wifiHotspotCheckBox.Checked)
                {
                    hotspotSsidTextBox.Enabled = false;
                }
                else
                {
                    hotspotSsidTextBox.Enabled = enable;
                }
            }
            else if (control == hotspotPwdTextBox)
            {
                // Same rule as the SSID box, keyed on the same check box, so the two boxes always
                // move together.
                if (wifiHotspotCheckBox.Checked)
                {
                    hotspotPwdTextBox.Enabled = false;
                }
                else
                {
                    hotspotPwdTextBox.Enabled = enable;
                }
            }
            else if (control == trackIRFixCheckBox)
            {
                // Only the TrackIR sensor type allows the TrackIR fix box. For any other type it stays
                // disabled.
                if (sensorTypeComboBox.SelectedIndex == UIConsts.SENSOR_TRACKIR)
                {
                    // With the TrackIR type selected, the box follows the overall state. It is
                    // therefore still disabled during a run, because the run passes pass false.
                    trackIRFixCheckBox.Enabled = enable;
                }
                else
                {
                    trackIRFixCheckBox.Enabled = false;
                }
            }
            else if (control == forcedIPTextBox)
            {
                // The forced IP text box is usable only while its check box is ticked. getSettings
                // ignores the text otherwise.
                if (forcedIPCheckBox.Checked)
                {
                    // A control that matches none of the four branches is left as it is by this
                    // method.
                    forcedIPTextBox.Enabled = enable;
                }
                else
                {
                    forcedIPTextBox.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Saving the settings store makes the path survive a restart. loadDefault(null) reads it
        /// back on the next launch.
        /// </summary>
        private void updateLastFilePath(String path)
        {
            // persist the last config path for easier config save in same path
            Settings.Default.configFile = path;
            Settings.Default.Save();
            saveToolStripMenuItem.Enabled = true;
        }

        /// <summary>
        /// Bindings first, then the optional config file. Because deserialiseJson never clears a
        /// binding, a file that lacks a binding key keeps the built-in key set here.
        /// </summary>
        public void loadDefault(String configPath)
        {
            // default action bindig
            Dictionary<String, String> json = new Dictionary<String, String>();

            // Built-in bindings to keyboard keys, applied on every start before any config file is
            // read. A loaded file then overrides only the bindings it contains.
            json.Add(leftActionButton.Name, "{\"actionName\":\"D1\",\"deviceId\":\"keyboard\"}");
            json.Add(rightActionButton.Name, "{\"actionName\":\"D2\",\"deviceId\":\"keyboard\"}");
            json.Add(ignoreActionButton.Name, "{\"actionName\":\"D3\",\"deviceId\":\"keyboard\"}");
            json.Add(sensorResetActionButton.Name, "{\"actionName\":\"D4\",\"deviceId\":\"keyboard\"}");
            json.Add(calibrateActionButton.Name, "{\"actionName\":\"D5\",\"deviceId\":\"keyboard\"}");
            json.Add(moreActionButton.Name, "{\"actionName\":\"D6\",\"deviceId\":\"keyboard\"}");
            json.Add(lessActionButton.Name, "{\"actionName\":\"D7\",\"deviceId\":\"keyboard\"}");
            json.Add(lensResetActionButton.Name, "{\"actionName\":\"D8\",\"deviceId\":\"keyboard\"}");

            // Each call parses the nested JSON string and hands deviceId and actionName to the
            // processor's grabAction for that button and action. This is the same path a loaded
            // file's bindings take.
            this.deserialiseAction(UIManager.getActionProcessor(), json, leftActionButton, ActionProcessor.ACTION.LEFT);
            this.deserialiseAction(UIManager.getActionProcessor(), json, rightActionButton, ActionProcessor.ACTION.RIGHT);
            this.deserialiseAction(UIManager.getActionProcessor(), json, ignoreActionButton, ActionProcessor.ACTION.IGNORE);
            this.deserialiseAction(UIManager.getActionProcessor(), json, sensorResetActionButton, ActionProcessor.ACTION.SENSOR_RESET);
            this.deserialiseAction(UIManager.getActionProcessor(), json, calibrateActionButton, ActionProcessor.ACTION.CALIBRATE);
            this.deserialiseAction(UIManager.getActionProcessor(), json, moreActionButton, ActionProcessor.ACTION.MORE);
            this.deserialiseAction(UIManager.getActionProcessor(), json, lessActionButton, ActionProcessor.ACTION.LESS);
            this.deserialiseAction(UIManager.getActionProcessor(), json, lensResetActionButton, ActionProcessor.ACTION.LENS_RESET);

            // initialise the default setup
            if (configPath == null)
            {
                // A null path falls back to the last path saved in settings.
                configPath = Settings.Default.configFile;
            }
            // A missing file is skipped quietly, so the built-in bindings and the control defaults
            // stay in effect.
            if (!configPath.Equals("") && File.Exists(configPath))
            {
                // If reading or parsing throws, finally still closes the reader, but the exception
                // propagates. The path is then not remembered and Save stays disabled.
                StreamReader stream = new StreamReader(configPath);
                try
                {
                    this.deserialiseJson(stream.ReadToEnd());
                }
                finally
                {
                    stream.Close();
                }
                // Remembering the path also enables the Save menu item.
                updateLastFilePath(configPath);
                // The message is the localised "loaded" prefix followed directly by the path.
                this.message(UIConsts.MSG_LEVEL.INFO_LOW, Localisation.getInstance().getMsg("msgLoaded") + configPath);
            }
        }

        // calls the appropriate serialization method
        // this is the way UI reacts to serialize
        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Writes over the last loaded or saved file without asking.
            if (!Settings.Default.configFile.Equals(""))
            {
                // StreamWriter creates the file or truncates an existing one, so the whole
                // previous content is replaced.
                StreamWriter stream = new StreamWriter(Settings.Default.configFile);
                // WriteLine adds a line break after the JSON. Json.NET ignores trailing whitespace
                // when the file is read back.
                stream.WriteLine(this.serialiseJson());
                stream.Close();
                this.message(UIConsts.MSG_LEVEL.INFO_LOW, Localisation.getInstance().getMsg("msgSaved") + Settings.Default.configFile);
            }
        }

        // calls the appropriate serialization method
        // this is the way UI reacts to serialize
        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // When no path is known, the dialog opens in its own default folder with no file
            // preselected.
            if (!Settings.Default.configFile.Equals(""))
            {
                // Starts the dialog in the folder of the last file and preselects that file.
                saveFileDialog.InitialDirectory = Path.GetDirectoryName(Settings.Default.configFile);
                saveFileDialog.FileName = Settings.Default.configFile;
            }

            // Only OK writes anything. Cancel leaves both the file and the remembered path
            // unchanged.
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                StreamWriter stream = new StreamWriter(saveFileDialog.FileName);
                stream.WriteLine(this.serialiseJson());
                stream.Close();

                // Save As changes the remembered path, so a later plain Save writes to the newly
                // chosen file.
                updateLastFilePath(saveFileDialog.FileName);
                this.message(UIConsts.MSG_LEVEL.INFO_LOW, Localisation.getInstance().getMsg("msgSaved") + saveFileDialog.FileName);
            }
        }

        /// <summary>
        /// serialised is filled inside the delegate and read after UIThread returns. The JSON is a
        /// single object whose values are all strings.
        /// </summary>
        public String serialiseJson()
        {
            String serialised = null;

            this.UIThread(delegate
            {
                // The keys are control Names, and deserialiseJson looks them up by literal
                // strings, so renaming a control in the designer changes the file format and
                // breaks loading older files. Add throws on a repeated key, so each control may
                // appear only once.
                Dictionary<String, String> json = new Dictionary<String, String>();
                ActionProcessor processor = UIManager.getActionProcessor();

                // serializing the form elements into json
                json.Add(videoPortTextBox.Name, videoPortTextBox.Text);
                json.Add(sensorPortTextBox.Name, sensorPortTextBox.Text);
                json.Add(hotspotSsidTextBox.Name, hotspotSsidTextBox.Text);
                json.Add(hotspotPwdTextBox.Name, hotspotPwdTextBox.Text);
                // The forced IP text is saved even when its check box is unticked, so it comes
                // back on load as it was typed.
                json.Add(forcedIPCheckBox.Name, forcedIPCheckBox.Checked ? "1" : "0");
                json.Add(forcedIPTextBox.Name, forcedIPTextBox.Text);
                json.Add(fake3DComboBox.Name, fake3DComboBox.SelectedIndex.ToString());
                json.Add(motionBoostCheckBox.Name, motionBoostCheckBox.Checked ? "1" : "0");
                json.Add(qualityComboBox.Name, qualityComboBox.SelectedIndex.ToString());
                json.Add(captureModeComboBox.Name, captureModeComboBox.SelectedIndex.ToString());
                json.Add(captureCursorCheckBox.Name, captureCursorCheckBox.Checked ? "1" : "0");
                json.Add(fastResamplingCheckBox.Name, fastResamplingCheckBox.Checked ? "1" : "0");
                json.Add(maxFrameRateTextBox.Name, maxFrameRateTextBox.Text);
                // Trackbar values are whole numbers, written with the invariant culture so the
                // digits do not depend on the user's locale.
                json.Add(borderFixTrackBar.Name, borderFixTrackBar.Value.ToString(CultureInfo.InvariantCulture));
                json.Add(sensorTypeComboBox.Name, sensorTypeComboBox.SelectedIndex.ToString());
                json.Add(trackIRFixCheckBox.Name, trackIRFixCheckBox.Checked ? "1" : "0");

                // Bindings are written only when set, and each is stored as a JSON string nested
                // inside the outer string-to-string map.
                if (processor.getAction(ActionProcessor.ACTION.LEFT) != null)
                {
                    json.Add(leftActionButton.Name, this.serialiseAction(processor.getAction(ActionProcessor.ACTION.LEFT)));
                }
                if (processor.getAction(ActionProcessor.ACTION.IGNORE) != null)
                {
                    json.Add(ignoreActionButton.Name, this.serialiseAction(processor.getAction(ActionProcessor.ACTION.IGNORE)));
                }
                if (processor.getAction(ActionProcessor.ACTION.RIGHT) != null)
                {
                    json.Add(rightActionButton.Name, this.serialiseAction(processor.getAction(ActionProcessor.ACTION.RIGHT)));
                }
                if (processor.getAction(ActionProcessor.ACTION.SENSOR_RESET) != null)
                {
                    json.Add(sensorResetActionButton.Name, this.serialiseAction(processor.getAction(ActionProcessor.ACTION.SENSOR_RESET)));
                }
                // Order indexes run from 0 to 3, and getSettings treats 3 as an unused axis. They
                // are saved as plain indexes, not as item text.
                json.Add(orderYawComboBox.Name, orderYawComboBox.SelectedIndex.ToString());
                json.Add(orderPitchComboBox.Name, orderPitchComboBox.SelectedIndex.ToString());
                json.Add(orderRollComboBox.Name, orderRollComboBox.SelectedIndex.ToString());
                if (processor.getAction(ActionProcessor.ACTION.CALIBRATE) != null)
                {
                    json.Add(calibrateActionButton.Name, this.serialiseAction(processor.getAction(ActionProcessor.ACTION.CALIBRATE)));
                }
                if (processor.getAction(ActionProcessor.ACTION.MORE) != null)
                {
                    json.Add(moreActionButton.Name, this.serialiseAction(processor.getAction(ActionProcessor.ACTION.MORE)));
                }
                if (processor.getAction(ActionProcessor.ACTION.LESS) != null)
                {
                    json.Add(lessActionButton.Name, this.serialiseAction(processor.getAction(ActionProcessor.ACTION.LESS)));
                }
                if (processor.getAction(ActionProcessor.ACTION.LENS_RESET) != null)
                {
                    json.Add(lensResetActionButton.Name, this.serialiseAction(processor.getAction(ActionProcessor.ACTION.LENS_RESET)));
                }
                // Scale trackbars hold 1 to 100. Inversion is saved separately below rather than
                // as a negative scale, which only getSettings computes.
                json.Add(scaleYawTrackBar.Name, scaleYawTrackBar.Value.ToString(CultureInfo.InvariantCulture));
                json.Add(scalePitchTrackBar.Name, scalePitchTrackBar.Value.ToString(CultureInfo.InvariantCulture));
                json.Add(scaleRollTrackBar.Name, scaleRollTrackBar.Value.ToString(CultureInfo.InvariantCulture));
                json.Add(invertYawCheckBox.Name, invertYawCheckBox.Checked ? "1" : "0");
                json.Add(invertPitchCheckBox.Name, invertPitchCheckBox.Checked ? "1" : "0");
                json.Add(invertRollCheckBox.Name, invertRollCheckBox.Checked ? "1" : "0");

                // All values are written as strings. Check boxes become "1" or "0", and combo
                // boxes are saved as their selected index.
                serialised = JsonConvert.SerializeObject(json);
            });
            return serialised;
        }
        
        /// <summary>
        /// Produces a small JSON object as a string, for example
        /// {"actionName":"D1","deviceId":"keyboard"}. actionData must not be null, which the
        /// callers check before calling.
        /// </summary>
        private String serialiseAction(ActionProcessor.ActionData actionData)
        {
            return JsonConvert.SerializeObject(new Dictionary<String, String> { { "actionName", actionData.actionName }, { "deviceId", actionData.deviceId } });
        }

        // calls the appropriate deserialization method
        // this is the way UI reacts to deserialize
        private void loadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog starts in the folder of the last file. Unlike Save As, it does not
            // preselect that file.
            if (!Settings.Default.configFile.Equals(""))
            {
                openFileDialog.InitialDirectory = Path.GetDirectoryName(Settings.Default.configFile);
            }

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // As in loadDefault, a parse failure still closes the reader but skips remembering
                // the path and the "loaded" message.
                StreamReader stream = new StreamReader(openFileDialog.FileName);
                try
                {
                    this.deserialiseJson(stream.ReadToEnd());
                }
                finally
                {
                    stream.Close();
                }

                updateLastFilePath(openFileDialog.FileName);
                this.message(UIConsts.MSG_LEVEL.INFO_LOW, Localisation.getInstance().getMsg("msgLoaded") + openFileDialog.FileName);
            }
        }

        /// <summary>
        /// The whole load runs in one UIThread delegate. Because the setters below fire change
        /// events, the order of assignments decides which handlers see which values.
        /// </summary>
        public void deserialiseJson(String input)
        {
            this.UIThread(delegate
            {
                // Every non-binding key must be present, or the dictionary indexer throws
                // KeyNotFoundException. Only the action bindings may be missing. A config written
                // by serialiseJson always contains all of these keys.
                Dictionary<String, String> json = JsonConvert.DeserializeObject<Dictionary<String, String>>(input);
                ActionProcessor processor = UIManager.getActionProcessor();

                videoPortTextBox.Text = json["videoPortTextBox"];
                sensorPortTextBox.Text = json["sensorPortTextBox"];
                hotspotSsidTextBox.Text = json["hotspotSsidTextBox"];
                hotspotPwdTextBox.Text = json["hotspotPwdTextBox"];
                // Only the exact string "1" gives true. "0", "true" or any other text unticks the
                // box.
                forcedIPCheckBox.Checked = json["forcedIPCheckBox"].Equals("1");
                forcedIPTextBox.Text = json["forcedIPTextBox"];
                // int.Parse throws on text that is not a number. An index outside the combo's item
                // count, or a border fix value outside 0 to 20, throws when assigned.
                fake3DComboBox.SelectedIndex = int.Parse(json["fake3DComboBox"]);
                motionBoostCheckBox.Checked = json["motionBoostCheckBox"].Equals("1");
                qualityComboBox.SelectedIndex = int.Parse(json["qualityComboBox"]);
                captureModeComboBox.SelectedIndex = int.Parse(json["captureModeComboBox"]);
                captureCursorCheckBox.Checked = json["captureCursorCheckBox"].Equals("1");
                fastResamplingCheckBox.Checked = json["fastResamplingCheckBox"].Equals("1");
                // The frame rate text is not checked here. getSettings checks it and replaces it
                // later if it is not a number.
                maxFrameRateTextBox.Text = json["maxFrameRateTextBox"];
                borderFixTrackBar.Value = int.Parse(json["borderFixTrackBar"]);
                // Changing the sensor type fires its SelectedIndexChanged, which refreshes whether
                // the TrackIR fix box is enabled before its checked state is restored.
                sensorTypeComboBox.SelectedIndex = int.Parse(json["sensorTypeComboBox"]);
                trackIRFixCheckBox.Checked = json["trackIRFixCheckBox"].Equals("1");
                // Each assignment fires sensorValuesChanged, which can push a colliding axis to 3
                // partway through the load. Later lines assign the remaining boxes, so distinct
                // stored indexes end up as saved.
                orderYawComboBox.SelectedIndex = int.Parse(json["orderYawComboBox"]);
                orderPitchComboBox.SelectedIndex = int.Parse(json["orderPitchComboBox"]);
                orderRollComboBox.SelectedIndex = int.Parse(json["orderRollComboBox"]);
                // Bindings go through the same processor as the built-in defaults. For example,
                // after loadDefault, a file with no lessActionButton key leaves LESS bound to the
                // D7 key.
                this.deserialiseAction(processor, json, leftActionButton, ActionProcessor.ACTION.LEFT);
                this.deserialiseAction(processor, json, ignoreActionButton, ActionProcessor.ACTION.IGNORE);
                this.deserialiseAction(processor, json, rightActionButton, ActionProcessor.ACTION.RIGHT);
                this.deserialiseAction(processor, json, sensorResetActionButton, ActionProcessor.ACTION.SENSOR_RESET);
                this.deserialiseAction(processor, json, calibrateActionButton, ActionProcessor.ACTION.CALIBRATE);
                this.deserialiseAction(processor, json, moreActionButton, ActionProcessor.ACTION.MORE);
                this.deserialiseAction(processor, json, lessActionButton, ActionProcessor.ACTION.LESS);
                this.deserialiseAction(processor, json, lensResetActionButton, ActionProcessor.ACTION.LENS_RESET);
                // Scale changes also fire sensorValuesChanged, so a load schedules one debounced
                // update once a params callback is set.
                scaleYawTrackBar.Value = int.Parse(json["scaleYawTrackBar"]);
                scalePitchTrackBar.Value = int.Parse(json["scalePitchTrackBar"]);
                scaleRollTrackBar.Value = int.Parse(json["scaleRollTrackBar"]);
                // Toggling an invert box also fires sensorValuesChanged. Each change sets
                // delayCount again, so the load still produces one debounced update after the last
                // change.
                invertYawCheckBox.Checked = json["invertYawCheckBox"].Equals("1");
                invertPitchCheckBox.Checked = json["invertPitchCheckBox"].Equals("1");
                invertRollCheckBox.Checked = json["invertRollCheckBox"].Equals("1");
            });
        }

        /// <summary>
        /// The button serves twice: its Name is the lookup key, and the button itself is passed on
        /// to grabAction with the action.
        /// </summary>
        private void deserialiseAction(ActionProcessor inputClient, Dictionary<String, String> values, Button button, ActionProcessor.ACTION action)
        {
            // A missing binding key leaves the current binding untouched. A present one must hold
            // nested JSON with both deviceId and actionName.
            if (values.ContainsKey(button.Name))
            {
                Dictionary<String, String> actionJson = JsonConvert.DeserializeObject<Dictionary<String, String>>(values[button.Name]);
                inputClient.grabAction(button, action, actionJson["deviceId"], actionJson["actionName"]);
            }
        }

        // simply redirects to help URL
        private void helpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Process.Start("http://www.help-portal.example/app?help");
        }

        // shows the version of the application
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens a new modeless About box on every click, so several can be open at once.
            new AboutBox().Show();
        }

        /// <summary>
        /// Adds a handler rather than replacing one, so each call attaches another handler and a
        /// click then runs all of them.
        /// </summary>
        public void setBigSwitch_Click(EventHandler clickEvent)
        {
            this.bigSwitchButton.Click += new System.EventHandler(clickEvent);
        }
        
        /// <summary>
        /// Like setBigSwitch_Click, each call adds another handler to FormClosing.
        /// </summary>
        internal void setFormClose(EventHandler clickEvent)
        {
            // Wraps the plain handler so it can be attached to FormClosing. The handler receives
            // FormClosingEventArgs as its EventArgs.
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(clickEvent.Invoke);
        }

        /// <summary>
        /// Replaces any earlier callback, because the form keeps only one. The same holds for the
        /// grab and hotspot setters below.
        /// </summary>
        internal void setDynamicParams_Change(ParamsChange paramsChange)
        {
            this.paramsChangeCallback = paramsChange;
        }

        internal void setGrabAction_Click(GrabAction grabAction)
        {
            this.grabActionCallback = grabAction;
        }

        internal void setHotspot_Click(HotspotActivity hotspotCallback)
        {
            this.hotspotCallback = hotspotCallback;
        }

        /// <summary>
        /// Builds a new UISettings from the controls on every call. Text that cannot be parsed is
        /// reported at INFO_LOW and replaced. For example, "abc" or "99999999999" in the video port
        /// box gives 7777, because Int32.Parse throws on both bad format and overflow.
        /// </summary>
        public UISettings getSettings()
        {
            UISettings uiSettings = new UISettings();

            // chacking and correcting user input on the form
            try
            {
                // Text that is not a number falls back to the default port. The default is also
                // written back into the box, so the form shows what is actually used.
                uiSettings.videoPort = Int32.Parse(videoPortTextBox.Text);
            }
            catch (Exception)
            {
                message(UIConsts.MSG_LEVEL.INFO_LOW, String.Format(Localisation.getInstance().getMsg("errInvalidParam"), "video port"));
                uiSettings.videoPort = 7777;
                videoPortTextBox.Text = "7777";
            }
            try
            {
                // Same rule as the video port, with 5555 as the fallback value and as the text
                // written back into the box.
                uiSettings.sensorPort = Int32.Parse(sensorPortTextBox.Text);
            }
            catch (Exception)
            {
                message(UIConsts.MSG_LEVEL.INFO_LOW, String.Format(Localisation.getInstance().getMsg("errInvalidParam"), "sensor port"));
                uiSettings.sensorPort = 5555;
                sensorPortTextBox.Text = "5555";
            }
            // Null means no forced IP. When the box is unchecked, any text typed in it is ignored.
            if (forcedIPCheckBox.Checked)
            {
                uiSettings.forcedIP = forcedIPTextBox.Text;
            }
            else
            {
                uiSettings.forcedIP = null;
            }
            uiSettings.captureCursor = captureCursorCheckBox.Checked;
            uiSettings.motionBoost = motionBoostCheckBox.Checked;
            uiSettings.fastResample = fastResamplingCheckBox.Checked;
            // Combo selections are passed as raw indexes, so the item order set in
            // InitializeComponent is part of what the numbers mean downstream.
            uiSettings.fake3dMode = fake3DComboBox.SelectedIndex;
            uiSettings.captureMode = captureModeComboBox.SelectedIndex;
            // The border fix is 0 to 20, the trackbar's range.
            uiSettings.borderFix = borderFixTrackBar.Value;
            uiSettings.quality = qualityComboBox.SelectedIndex;

            try
            {
                // Same fallback rule: text that is not a number gives 60, and the box is updated
                // to match.
                uiSettings.maxFps = Int32.Parse(maxFrameRateTextBox.Text);
            }
            catch (Exception)
            {
                message(UIConsts.MSG_LEVEL.INFO_LOW, String.Format(Localisation.getInstance().getMsg("errInvalidParam"), "max frame rate"));
                uiSettings.maxFps = 60;
                maxFrameRateTextBox.Text = "60";
            }
            uiSettings.sensorType = sensorTypeComboBox.SelectedIndex;
            // Checked is read even while the box is disabled, and a disabled box keeps its last
            // checked state.
            uiSettings.TIRFix = trackIRFixCheckBox.Checked;
            // Inversion is carried in the sign of the scale. Example: yaw trackbar 40 with invert
            // checked gives -40; pitch 25 not inverted gives 25.
            uiSettings.sensorScale = new int[] {
                        scaleYawTrackBar.Value * ((invertYawCheckBox.Checked) ? -1:1),
                        scalePitchTrackBar.Value * ((invertPitchCheckBox.Checked) ? -1:1),
                        scaleRollTrackBar.Value * ((invertRollCheckBox.Checked) ? -1:1) };
            // Holds the order indexes for yaw, pitch and roll, in that order, with values 0 to 3.
            // sensorScale uses the same positions.
            uiSettings.sensorOrder = new int[] {orderYawComboBox.SelectedIndex, orderPitchComboBox.SelectedIndex, orderRollComboBox.SelectedIndex};

            // any scaling on axis not in use should be 0
            if(uiSettings.sensorOrder[0] > 2)
            {
                uiSettings.sensorScale[0] = 0;
            }
            // Example: pitch order set to 3 with scale 25 makes sensorScale[1] zero, while yaw and
            // roll keep their signed values.
            if (uiSettings.sensorOrder[1] > 2)
            {
                uiSettings.sensorScale[1] = 0;
            }
            if (uiSettings.sensorOrder[2] > 2)
            {
                uiSettings.sensorScale[2] = 0;
            }
            return uiSettings;
        }

        /// <summary>
        /// Locks the form the same way setFormStarted does. The two differ only in the button
        /// image.
        /// </summary>
        public void setFormTransition()
        {
            // The work is routed through the button's UIThread, so this method can be called from
            // a non-UI thread.
            this.bigSwitchButton.UIThread(delegate
            {
                this.bigSwitchButton.BackgroundImage = Resources.transitionButton;
                foreach (Control control in disableWhileRunning)
                {
                    control.Enabled = false;
                }
                // Runs after the blanket disable so the dependent controls follow the same rules
                // as the rest. Passing false disables them all.
                foreach (ControlCondition controlCondition in enableOnCondition)
                {
                    controlCondition.conditionDelegate(controlCondition.control, false);
                }
            });
        }
        
        /// <summary>
        /// Repeats the transition lock, so the controls stay locked whether or not a transition was
        /// shown first.
        /// </summary>
        public void setFormStarted()
        {
            this.bigSwitchButton.UIThread(delegate
            {
                this.bigSwitchButton.BackgroundImage = Resources.stopButton;
                foreach (Control control in disableWhileRunning)
                {
                    control.Enabled = false;
                }
                foreach (ControlCondition controlCondition in enableOnCondition)
                {
                    controlCondition.conditionDelegate(controlCondition.control, false);
                }
            });
        }

        /// <summary>
        /// The button image and control states change inside the UIThread delegate. The debug
        /// writer is closed afterwards, outside it.
        /// </summary>
        public void setFormStopped()
        {
            this.bigSwitchButton.UIThread(delegate
            {
                this.bigSwitchButton.BackgroundImage = Resources.startButton;
                // Re-enables the whole list first. The pass below then narrows the dependent
                // controls back to what their rules allow.
                foreach (Control control in disableWhileRunning)
                {
                    control.Enabled = true; 
                }
                // Passing true lets each dependent control return to whatever its rule allows,
                // rather than all becoming enabled.
                foreach (ControlCondition controlCondition in enableOnCondition)
                {
                    controlCondition.conditionDelegate(controlCondition.control, true);
                }
                // clearing resources are the way to reset fake3D feature after stop
                if (this.lensCalibration != null)
                {
                    // Closing the calibration window here means it does not carry over into the
                    // next run.
                    this.lensCalibration.Dispose();
                    this.lensCalibration = null;
                }
            });

            // say siao to debug messages
            if (debugWriter != null)
            {
                // Closing here ends the log for this run. A later debug message opens the file
                // again in append mode.
                debugWriter.Close();
                debugWriter = null;
            }
        }

        // this is the main messages method called from all around the application
        internal void message(UIConsts.MSG_LEVEL level, String msg)
        {
            // Each label level replaces the label's text, so only the latest message of that level
            // is shown.
            switch (level)
            {
                case UIConsts.MSG_LEVEL.INFO_HIGH:
                    this.notificationHighLabel.UIThread(delegate
                    {
                        this.notificationHighLabel.Text = msg;
                    });
                    break;
                case UIConsts.MSG_LEVEL.INFO_LOW:
                    this.notificationLowLabel.UIThread(delegate
                    {
                        this.notificationLowLabel.Text = msg;
                    });
                    break;
                case UIConsts.MSG_LEVEL.INFO_STATS:
                    this.statsLabel.UIThread(delegate
                    {
                        this.statsLabel.Text = msg;
                    });
                    break;
                // Levels other than the three label levels reach the log file and the console only
                // while the debug console is open. Otherwise they are dropped.
                default:
                    // console may not be opened
                    DebugForm console = this.debugConsole;
                    // Copying the field into a local means that a toggle that nulls debugConsole
                    // meanwhile does not change which instance is locked and checked.
                    if (console != null)
                    {
                        // Locks on the same console instance that consoleImage_Click locks before
                        // disposing it. The inner check adds IsDisposed for the case where the
                        // console was closed while this call waited.
                        lock (console)
                        {
                            if (!console.IsDisposed)
                            {
                                if (this.debugWriter == null)
                                {
                                    // Opened lazily on the first debug message and appended to
                                    // debug.log in the current directory. setFormStopped closes
                                    // it, and the next message opens it again.
                                    debugWriter = new StreamWriter(Environment.CurrentDirectory + "/debug.log", true);
                                }
                                // The timestamp uses DateTime.Now's default format, which follows
                                // the current culture.
                                debugWriter.WriteLine(DateTime.Now + ":" + msg);

                                // queued, not waited for: the window's thread may be waiting for this lock
                                this.statsLabel.BeginInvoke((MethodInvoker)delegate
                                {
                                    if (!console.IsDisposed)
                                    {
                                        // Runs later on the UI thread, so the console is checked
                                        // again here in case it was disposed after the message was
                                        // queued.
                                        console.console.AppendText(msg + "\r\n");
                                    }
                                });
                            }
                        }
                    }
                    break;
            }
        }

        // callback for passing value to the sensor service
        private void sensorValuesChanged(object sender, EventArgs e)
        {
            // prevent rotation on same axis for multiple sensor axes
            // yaw axis checkings
            if (sender == orderYawComboBox)
            {
                // Non-order senders (the scale trackbars and invert boxes) skip all three blocks
                // and go straight to scheduling. Only one collision is resolved per call, and the
                // nested call made by the assignment handles the rest.
                if (orderPitchComboBox.SelectedIndex == orderYawComboBox.SelectedIndex)
                {
                    // Assigning another box fires this handler again with that box as sender. The
                    // early return skips scheduling here, because the nested call handles it.
                    orderPitchComboBox.SelectedIndex = 3;
                    return;
                }
                else if (orderRollComboBox.SelectedIndex == orderYawComboBox.SelectedIndex)
                {
                    orderRollComboBox.SelectedIndex = 3;
                    return;
                }
            }
            // pich axis checkings
            else if (sender == orderPitchComboBox)
            {
                // Example: yaw 0, pitch 1, roll 2, and the user picks 0 for pitch. Yaw equals
                // pitch, so yaw is set to 3 and this call returns. The nested call with yaw as
                // sender finds no clash (pitch 0, roll 2) and schedules the update, leaving yaw 3,
                // pitch 0 and roll 2.
                if (orderYawComboBox.SelectedIndex == orderPitchComboBox.SelectedIndex)
                {
                    orderYawComboBox.SelectedIndex = 3;
                    return;
                }
                else if (orderRollComboBox.SelectedIndex == orderPitchComboBox.SelectedIndex)
                {
                    orderRollComboBox.SelectedIndex = 3;
                    return;
                }
            }
            // roll axis checkings
            else if (sender == orderRollComboBox)
            {
                if (orderYawComboBox.SelectedIndex == orderRollComboBox.SelectedIndex)
                {
                    orderYawComboBox.SelectedIndex = 3;
                    return;
                }
                else if (orderPitchComboBox.SelectedIndex == orderRollComboBox.SelectedIndex)
                {
                    orderPitchComboBox.SelectedIndex = 3;
                    return;
                }
            }

            // do not update the values for every single movement of controls
            if (this.paramsChangeCallback != null)
            {
                // Only one delayed-update thread waits at a time. Later changes just extend its
                // wait through delayCount.
                if (delayedSensorParamsUpdateThread == null)
                {
                    // A new Thread is a foreground thread by default, so a waiting worker can keep
                    // the process alive for up to about a second after the form closes.
                    delayedSensorParamsUpdateThread = new Thread(new ThreadStart(this.delayedParamsChangeCallback));
                    delayedSensorParamsUpdateThread.Start();
                }
                // Set on every change, even while a worker is already sleeping, so that worker
                // waits another 500 ms instead of starting a second thread.
                delayCount = true;
            }
        }
        
        /// <summary>
        /// ON and OFF are the only levels handled here. Any other level does nothing.
        /// </summary>
        internal void calibration(UIConsts.MSG_LEVEL level, String text)
        {
            if (level == UIConsts.MSG_LEVEL.CALIBRATION_ON)
            {
                // The window is created on the first CALIBRATION_ON only. Later ON messages just
                // update its text.
                if (this.lensCalibration == null)
                {
                    this.lensCalibration = new tgui.forms.LensCalibration();
                    this.lensCalibration.init(false);
                    this.UIThread(delegate
                    {
                        this.lensCalibration.Show();
                    });
                }
                // Runs on every ON message, including the first, after the window is created.
                this.lensCalibration.setText(text);
            }
            if (level == UIConsts.MSG_LEVEL.CALIBRATION_OFF)
            {
                // Both this path and setFormStopped dispose the window and set the field to null.
                this.UIThread(delegate
                {
                    this.lensCalibration.Dispose();
                    this.lensCalibration = null;
                });
            }
        }

        // avoid doings too many updates
        private bool delayCount = true;

        // this kind of updates to the sensor params may lag a lot
        private void delayedParamsChangeCallback()
        {
            // Debounce loop. Every control change sets delayCount back to true, and the loop
            // clears it and sleeps for 500 ms. The loop ends only after a full 500 ms pass with no
            // new change, so the callback fires between 500 and 1000 ms after the last change.
            // Example: changes at 0 ms and 300 ms. The flag is cleared at 0, set again at 300, and
            // seen true at 500, so it is cleared again. It is still false at 1000, so one update
            // fires at about 1000 ms.
            while (this.delayCount)
            {
                // The field starts true and every change sets it true again, so each worker runs
                // the loop body at least once and waits at least 500 ms.
                this.delayCount = false;
                // The sleep happens on the worker thread, so the UI stays responsive while the
                // update is being delayed.
                Thread.Sleep(500);
            }
            // Cleared before the controls are read, so a change from here on starts a new worker
            // thread instead of being left to this one.
            this.delayedSensorParamsUpdateThread = null;
            // The callback runs on the UI thread because getSettings reads the controls. Any long
            // work inside paramsChangeCallback therefore blocks the window.
            this.UIThread(delegate
            {
                // As a side effect, this may also rewrite invalid port or frame rate text and post
                // INFO_LOW messages, even though only a sensor control changed.
                UISettings uiSettings = this.getSettings();
                paramsChangeCallback(uiSettings.sensorScale, uiSettings.sensorOrder);
            });
        }

        // the trigger to change/set any action comz from here

        // each time a grab button is pushed it notifies the CLIENT to set keyboard grabbing and waiting for input
        private void leftActionButton_Click(object sender, EventArgs e)
        {
            // Clicks are ignored until setGrabAction_Click registers a callback. All eight action
            // buttons are also in disableWhileRunning, so they cannot be clicked during a run.
            if (this.grabActionCallback != null)
            {
                grabActionCallback(leftActionButton, ActionProcessor.ACTION.LEFT);
            }
        }

        // each time a grab button is pushed it notifies the CLIENT to set keyboard grabbing and waiting for input
        private void rightActionButton_Click(object sender, EventArgs e)
        {
            if (this.grabActionCallback != null)
            {
                grabActionCallback(rightActionButton, ActionProcessor.ACTION.RIGHT);
            }
        }

        // each time a grab button is pushed it notifies the CLIENT to set keyboard grabbing and waiting for input
        private void ignoreActionButton_Click(object sender, EventArgs e)
        {
            if (this.grabActionCallback != null)
            {
                grabActionCallback(ignoreActionButton, ActionProcessor.ACTION.IGNORE);
            }
        }

        // each time a grab button is pushed it notifies the CLIENT to set keyboard grabbing and waiting for input
        private void sensorResetActionButton_Click(object sender, EventArgs e)
        {
            if (this.grabActionCallback != null)
            {
                grabActionCallback(sensorResetActionButton, ActionProcessor.ACTION.SENSOR_RESET);
            }
        }

        // each time a grab button is pushed it notifies the CLIENT to set keyboard grabbing and waiting for input
        private void calibrateActionButton_Click(object sender, EventArgs e)
        {
            if (this.grabActionCallback != null)
            {
                grabActionCallback(calibrateActionButton, ActionProcessor.ACTION.CALIBRATE);
            }
        }

        // each time a grab button is pushed it notifies the CLIENT to set keyboard grabbing and waiting for input
        private void moreActionButton_Click(object sender, EventArgs e)
        {
            if (this.grabActionCallback != null)
            {
                grabActionCallback(moreActionButton, ActionProcessor.ACTION.MORE);
            }
        }

        // each time a grab button is pushed it notifies the CLIENT to set keyboard grabbing and waiting for input
        private void lessActionButton_Click(object sender, EventArgs e)
        {
            if (this.grabActionCallback != null)
            {
                grabActionCallback(lessActionButton, ActionProcessor.ACTION.LESS);
            }
        }

        // each time a grab button is pushed it notifies the CLIENT to set keyboard grabbing and waiting for input
        private void lensResetActionButton_Click(object sender, EventArgs e)
        {
            if (this.grabActionCallback != null)
            {
                grabActionCallback(lensResetActionButton, ActionProcessor.ACTION.LENS_RESET);
            }
        }

        // calls the appropriate hotspot method
        // this is the way UI reacts to hotspot
        private void wifiHotspotCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (hotspotCallback != null)
            {
                // The hotspot gets the SSID and password from the moment of the toggle. The boxes
                // are locked only while a callback is registered.
                hotspotCallback(wifiHotspotCheckBox.Checked, hotspotSsidTextBox.Text, hotspotPwdTextBox.Text);
                // When the box is checked, false is passed and the rule also forces false. When it
                // is unchecked, true is passed and the rule sees the unchecked box and enables
                // both fields again.
                EnableConditionally(hotspotSsidTextBox, !wifiHotspotCheckBox.Checked);
                EnableConditionally(hotspotPwdTextBox, !wifiHotspotCheckBox.Checked);
            }
        }

        /// <summary>
        /// This also fires from the constructor's default index and from deserialiseJson, so the
        /// TrackIR box is refreshed on every load.
        /// </summary>
        private void sensorTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Passes true so the rule alone decides, based on the new sensor type.
            EnableConditionally(trackIRFixCheckBox, true);// trigger the specific control availability test
        }

        private void captureModeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableConditionally(captureCursorCheckBox, true);// trigger the specific control availability test
        }

        private void forcedIPCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Passes true, so the text box follows the check box right away.
            EnableConditionally(forcedIPTextBox, true);// trigger the specific control availability test
        }

        // enable help calls on specific callback
        private void mouseEnter(object sender, EventArgs e)
        {
            // Controls with no help text keep the previous text instead of clearing the label.
            string help = Localisation.getInstance().getHelp(((Control)sender).Name);
            // Help text is looked up by control Name, so a control renamed in the designer loses
            // its help until the lookup side matches.
            if (help != null)
            {
                helpLabel.Text = help;
            }
        }

        // enable help calls on specific callback
        private void mouseLeave(object sender, EventArgs e)
        {
            // Leaving any control restores the general hover message.
            helpLabel.Text = Localisation.getInstance().getHelp("hoverMessage");
        }

        // showing debug information on UI
        private void consoleImage_Click(object sender, EventArgs e)
        {
            // Each click toggles the debug console: the first opens it, the next disposes it.
            if (debugConsole == null)
            {
                // The console is created on the thread running the click handler, and Show goes
                // through UIThread.
                this.debugConsole = new DebugForm();
                this.UIThread(delegate
                {
                    this.debugConsole.Show();
                });
            }
            else
            {
                // Hide, dispose and null happen under the lock, so message cannot write to a
                // console that is half disposed.
                lock (debugConsole)
                {
                    // The lock is taken on the instance being closed, the same one message copies
                    // and locks, so the two cannot run this section at the same time.
                    this.debugConsole.Hide();
                    this.debugConsole.Dispose();
                    this.debugConsole = null;
                }
            }
        }

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Standard dispose pattern: managed components are released only when disposing is true,
        /// that is when called from Dispose rather than from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Applies size, position and text from the form's resources by control name, and builds
        /// the combo item lists. It also wires the events, including sensorValuesChanged on the
        /// three order combos, three invert boxes and three scale trackbars. SuspendLayout and
        /// ResumeLayout group the layout work so it runs once at the end.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.networkGroupLabel = new System.Windows.Forms.GroupBox();
            this.forcedIPTextBox = new System.Windows.Forms.TextBox();
            this.forcedIPCheckBox = new System.Windows.Forms.CheckBox();
            this.wifiHotspotCheckBox = new System.Windows.Forms.CheckBox();
            this.hotspotSsidLabel = new System.Windows.Forms.Label();
            this.hotspotSsidTextBox = new System.Windows.Forms.TextBox();
            this.hotspotPwdLabel = new System.Windows.Forms.Label();
            this.hotspotPwdTextBox = new System.Windows.Forms.TextBox();
            this.videoPortLabel = new System.Windows.Forms.Label();
            this.videoPortTextBox = new System.Windows.Forms.TextBox();
            this.sensorPortLabel = new System.Windows.Forms.Label();
            this.sensorPortTextBox = new System.Windows.Forms.TextBox();
            this.videoGroupLabel = new System.Windows.Forms.GroupBox();
            this.motionBoostCheckBox = new System.Windows.Forms.CheckBox();
            this.fake3DLabel = new System.Windows.Forms.Label();
            this.fake3DComboBox = new System.Windows.Forms.ComboBox();
            this.captureCursorCheckBox = new System.Windows.Forms.CheckBox();
            this.captureModeLabel = new System.Windows.Forms.Label();
            this.captureModeComboBox = new System.Windows.Forms.ComboBox();
            this.qualityComboBox = new System.Windows.Forms.ComboBox();
            this.borderFixLabel = new System.Windows.Forms.Label();
            this.borderFixTrackBar = new System.Windows.Forms.TrackBar();
            this.qualityLabel = new System.Windows.Forms.Label();
            this.maxFrameRateTextBox = new System.Windows.Forms.TextBox();
            this.maxFrameRateLabel = new System.Windows.Forms.Label();
            this.fastResamplingCheckBox = new System.Windows.Forms.CheckBox();
            this.sensorGroupLabel = new System.Windows.Forms.GroupBox();
            this.orderLabel = new System.Windows.Forms.Label();
            this.orderYawComboBox = new System.Windows.Forms.ComboBox();
            this.orderRollComboBox = new System.Windows.Forms.ComboBox();
            this.orderPitchComboBox = new System.Windows.Forms.ComboBox();
            this.inverLabel = new System.Windows.Forms.Label();
            this.invertRollCheckBox = new System.Windows.Forms.CheckBox();
            this.invertPitchCheckBox = new System.Windows.Forms.CheckBox();
            this.invertYawCheckBox = new System.Windows.Forms.CheckBox();
            this.trackIRFixCheckBox = new System.Windows.Forms.CheckBox();
            this.scaleRollLabel = new System.Windows.Forms.Label();
            this.scaleRollTrackBar = new System.Windows.Forms.TrackBar();
            this.scalePitchLabel = new System.Windows.Forms.Label();
            this.scaleYawLabel = new System.Windows.Forms.Label();
            this.scaleLabel = new System.Windows.Forms.Label();
            this.scalePitchTrackBar = new System.Windows.Forms.TrackBar();
            this.sensorTypeLabel = new System.Windows.Forms.Label();
            this.sensorTypeComboBox = new System.Windows.Forms.ComboBox();
            this.scaleYawTrackBar = new System.Windows.Forms.TrackBar();
            this.sensorControlsGroupLabel = new System.Windows.Forms.GroupBox();
            this.sensorResetActionLabel = new System.Windows.Forms.Label();
            this.sensorResetActionButton = new System.Windows.Forms.Button();
            this.ignoreActionLabel = new System.Windows.Forms.Label();
            this.ignoreActionButton = new System.Windows.Forms.Button();
            this.rightActionLabel = new System.Windows.Forms.Label();
            this.leftActionLabel = new System.Windows.Forms.Label();
            this.rightActionButton = new System.Windows.Forms.Button();
            this.leftActionButton = new System.Windows.Forms.Button();
            this.lensResetActionLabel = new System.Windows.Forms.Label();
            this.lensResetActionButton = new System.Windows.Forms.Button();
            this.lessActionLabel = new System.Windows.Forms.Label();
            this.lessActionButton = new System.Windows.Forms.Button();
            this.moreActionLabel = new System.Windows.Forms.Label();
            this.moreActionButton = new System.Windows.Forms.Button();
            this.calibrateActionLabel = new System.Windows.Forms.Label();
            this.calibrateActionButton = new System.Windows.Forms.Button();
            this.lensCalibrationGroupLabel = new System.Windows.Forms.GroupBox();
            this.helpGroupLabel = new System.Windows.Forms.GroupBox();
            this.helpLabel = new System.Windows.Forms.Label();
            this.notificationsGroupLabel = new System.Windows.Forms.GroupBox();
            this.consoleImage = new System.Windows.Forms.PictureBox();
            this.notificationHighLabel = new System.Windows.Forms.Label();
            this.notificationLowLabel = new System.Windows.Forms.Label();
            this.bigSwitchButton = new System.Windows.Forms.Button();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.loadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.statsLabel = new System.Windows.Forms.Label();
            this.networkGroupLabel.SuspendLayout();
            this.videoGroupLabel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.borderFixTrackBar)).BeginInit();
            this.sensorGroupLabel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.scaleRollTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.scalePitchTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.scaleYawTrackBar)).BeginInit();
            this.sensorControlsGroupLabel.SuspendLayout();
            this.lensCalibrationGroupLabel.SuspendLayout();
            this.helpGroupLabel.SuspendLayout();
            this.notificationsGroupLabel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.consoleImage)).BeginInit();
            this.menuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // networkGroupLabel
            // 
            resources.ApplyResources(this.networkGroupLabel, "networkGroupLabel");
            this.networkGroupLabel.Controls.Add(this.forcedIPTextBox);
            this.networkGroupLabel.Controls.Add(this.forcedIPCheckBox);
            this.networkGroupLabel.Controls.Add(this.wifiHotspotCheckBox);
            this.networkGroupLabel.Controls.Add(this.hotspotSsidLabel);
            this.networkGroupLabel.Controls.Add(this.hotspotSsidTextBox);
            this.networkGroupLabel.Controls.Add(this.hotspotPwdLabel);
            this.networkGroupLabel.Controls.Add(this.hotspotPwdTextBox);
            this.networkGroupLabel.Controls.Add(this.videoPortLabel);
            this.networkGroupLabel.Controls.Add(this.videoPortTextBox);
            this.networkGroupLabel.Controls.Add(this.sensorPortLabel);
            this.networkGroupLabel.Controls.Add(this.sensorPortTextBox);
            this.networkGroupLabel.Name = "networkGroupLabel";
            this.networkGroupLabel.TabStop = false;
            // 
            // forcedIPTextBox
            // 
            resources.ApplyResources(this.forcedIPTextBox, "forcedIPTextBox");
            this.forcedIPTextBox.Name = "forcedIPTextBox";
            // 
            // forcedIPCheckBox
            // 
            resources.ApplyResources(this.forcedIPCheckBox, "forcedIPCheckBox");
            this.forcedIPCheckBox.Name = "forcedIPCheckBox";
            this.forcedIPCheckBox.UseVisualStyleBackColor = true;
            this.forcedIPCheckBox.CheckedChanged += new System.EventHandler(this.forcedIPCheckBox_CheckedChanged);
            // 
            // wifiHotspotCheckBox
            // 
            resources.ApplyResources(this.wifiHotspotCheckBox, "wifiHotspotCheckBox");
            this.wifiHotspotCheckBox.Name = "wifiHotspotCheckBox";
            this.wifiHotspotCheckBox.UseVisualStyleBackColor = true;
            this.wifiHotspotCheckBox.CheckedChanged += new System.EventHandler(this.wifiHotspotCheckBox_CheckedChanged);
            // 
            // hotspotSsidLabel
            // 
            resources.ApplyResources(this.hotspotSsidLabel, "hotspotSsidLabel");
            this.hotspotSsidLabel.Name = "hotspotSsidLabel";
            // 
            // hotspotSsidTextBox
            // 
            resources.ApplyResources(this.hotspotSsidTextBox, "hotspotSsidTextBox");
            this.hotspotSsidTextBox.Name = "hotspotSsidTextBox";
            // 
            // hotspotPwdLabel
            // 
            resources.ApplyResources(this.hotspotPwdLabel, "hotspotPwdLabel");
            this.hotspotPwdLabel.Name = "hotspotPwdLabel";
            // 
            // hotspotPwdTextBox
            // 
            resources.ApplyResources(this.hotspotPwdTextBox, "hotspotPwdTextBox");
            this.hotspotPwdTextBox.Name = "hotspotPwdTextBox";
            // 
            // videoPortLabel
            // 
            resources.ApplyResources(this.videoPortLabel, "videoPortLabel");
            this.videoPortLabel.Name = "videoPortLabel";
            // 
            // videoPortTextBox
            // 
            resources.ApplyResources(this.videoPortTextBox, "videoPortTextBox");
            this.videoPortTextBox.Name = "videoPortTextBox";
            // 
            // sensorPortLabel
            // 
            resources.ApplyResources(this.sensorPortLabel, "sensorPortLabel");
            this.sensorPortLabel.Name = "sensorPortLabel";
            // 
            // sensorPortTextBox
            // 
            resources.ApplyResources(this.sensorPortTextBox, "sensorPortTextBox");
            this.sensorPortTextBox.Name = "sensorPortTextBox";
            // 
            // videoGroupLabel
            // 
            resources.ApplyResources(this.videoGroupLabel, "videoGroupLabel");
            this.videoGroupLabel.Controls.Add(this.motionBoostCheckBox);
            this.videoGroupLabel.Controls.Add(this.fake3DLabel);
            this.videoGroupLabel.Controls.Add(this.fake3DComboBox);
            this.videoGroupLabel.Controls.Add(this.captureCursorCheckBox);
            this.videoGroupLabel.Controls.Add(this.captureModeLabel);
            this.videoGroupLabel.Controls.Add(this.captureModeComboBox);
            this.videoGroupLabel.Controls.Add(this.qualityComboBox);
            this.videoGroupLabel.Controls.Add(this.borderFixLabel);
            this.videoGroupLabel.Controls.Add(this.borderFixTrackBar);
            this.videoGroupLabel.Controls.Add(this.qualityLabel);
            this.videoGroupLabel.Controls.Add(this.maxFrameRateTextBox);
            this.videoGroupLabel.Controls.Add(this.maxFrameRateLabel);
            this.videoGroupLabel.Name = "videoGroupLabel";
            this.videoGroupLabel.TabStop = false;
            // 
            // motionBoostCheckBox
            // 
            resources.ApplyResources(this.motionBoostCheckBox, "motionBoostCheckBox");
            this.motionBoostCheckBox.Checked = true;
            this.motionBoostCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.motionBoostCheckBox.Name = "motionBoostCheckBox";
            this.motionBoostCheckBox.UseVisualStyleBackColor = true;
            // 
            // fake3DLabel
            // 
            resources.ApplyResources(this.fake3DLabel, "fake3DLabel");
            this.fake3DLabel.Name = "fake3DLabel";
            // 
            // fake3DComboBox
            // 
            resources.ApplyResources(this.fake3DComboBox, "fake3DComboBox");
            this.fake3DComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.fake3DComboBox.FormattingEnabled = true;
            this.fake3DComboBox.Items.AddRange(new object[] {
            resources.GetString("fake3DComboBox.Items"),
            resources.GetString("fake3DComboBox.Items1"),
            resources.GetString("fake3DComboBox.Items2")});
            this.fake3DComboBox.Name = "fake3DComboBox";
            // 
            // captureCursorCheckBox
            // 
            resources.ApplyResources(this.captureCursorCheckBox, "captureCursorCheckBox");
            this.captureCursorCheckBox.Name = "captureCursorCheckBox";
            this.captureCursorCheckBox.UseVisualStyleBackColor = true;
            // 
            // captureModeLabel
            // 
            resources.ApplyResources(this.captureModeLabel, "captureModeLabel");
            this.captureModeLabel.Name = "captureModeLabel";
            // 
            // captureModeComboBox
            // 
            resources.ApplyResources(this.captureModeComboBox, "captureModeComboBox");
            this.captureModeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.captureModeComboBox.FormattingEnabled = true;
            this.captureModeComboBox.Items.AddRange(new object[] {
            resources.GetString("captureModeComboBox.Items"),
            resources.GetString("captureModeComboBox.Items1"),
            resources.GetString("captureModeComboBox.Items2"),
            resources.GetString("captureModeComboBox.Items3")});
            this.captureModeComboBox.Name = "captureModeComboBox";
            this.captureModeComboBox.SelectedIndexChanged += new System.EventHandler(this.captureModeComboBox_SelectedIndexChanged);
            // 
            // qualityComboBox
            // 
            resources.ApplyResources(this.qualityComboBox, "qualityComboBox");
            this.qualityComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.qualityComboBox.FormattingEnabled = true;
            this.qualityComboBox.Items.AddRange(new object[] {
            resources.GetString("qualityComboBox.Items"),
            resources.GetString("qualityComboBox.Items1"),
            resources.GetString("qualityComboBox.Items2"),
            resources.GetString("qualityComboBox.Items3"),
            resources.GetString("qualityComboBox.Items4"),
            resources.GetString("qualityComboBox.Items5"),
            resources.GetString("qualityComboBox.Items6")});
            this.qualityComboBox.Name = "qualityComboBox";
            // 
            // borderFixLabel
            // 
            resources.ApplyResources(this.borderFixLabel, "borderFixLabel");
            this.borderFixLabel.Name = "borderFixLabel";
            // 
            // borderFixTrackBar
            // 
            resources.ApplyResources(this.borderFixTrackBar, "borderFixTrackBar");
            this.borderFixTrackBar.LargeChange = 1;
            this.borderFixTrackBar.Maximum = 20;
            this.borderFixTrackBar.Name = "borderFixTrackBar";
            this.borderFixTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            // 
            // qualityLabel
            // 
            resources.ApplyResources(this.qualityLabel, "qualityLabel");
            this.qualityLabel.Name = "qualityLabel";
            // 
            // maxFrameRateTextBox
            // 
            resources.ApplyResources(this.maxFrameRateTextBox, "maxFrameRateTextBox");
            this.maxFrameRateTextBox.Name = "maxFrameRateTextBox";
            // 
            // maxFrameRateLabel
            // 
            resources.ApplyResources(this.maxFrameRateLabel, "maxFrameRateLabel");
            this.maxFrameRateLabel.Name = "maxFrameRateLabel";
            // 
            // fastResamplingCheckBox
            // 
            resources.ApplyResources(this.fastResamplingCheckBox, "fastResamplingCheckBox");
            this.fastResamplingCheckBox.Name = "fastResamplingCheckBox";
            this.fastResamplingCheckBox.UseVisualStyleBackColor = true;
            // 
            // sensorGroupLabel
            // 
            resources.ApplyResources(this.sensorGroupLabel, "sensorGroupLabel");
            this.sensorGroupLabel.Controls.Add(this.orderLabel);
            this.sensorGroupLabel.Controls.Add(this.orderYawComboBox);
            this.sensorGroupLabel.Controls.Add(this.orderRollComboBox);
            this.sensorGroupLabel.Controls.Add(this.orderPitchComboBox);
            this.sensorGroupLabel.Controls.Add(this.inverLabel);
            this.sensorGroupLabel.Controls.Add(this.invertRollCheckBox);
            this.sensorGroupLabel.Controls.Add(this.invertPitchCheckBox);
            this.sensorGroupLabel.Controls.Add(this.invertYawCheckBox);
            this.sensorGroupLabel.Controls.Add(this.trackIRFixCheckBox);
            this.sensorGroupLabel.Controls.Add(this.scaleRollLabel);
            this.sensorGroupLabel.Controls.Add(this.scaleRollTrackBar);
            this.sensorGroupLabel.Controls.Add(this.scalePitchLabel);
            this.sensorGroupLabel.Controls.Add(this.scaleYawLabel);
            this.sensorGroupLabel.Controls.Add(this.scaleLabel);
            this.sensorGroupLabel.Controls.Add(this.scalePitchTrackBar);
            this.sensorGroupLabel.Controls.Add(this.sensorTypeLabel);
            this.sensorGroupLabel.Controls.Add(this.sensorTypeComboBox);
            this.sensorGroupLabel.Controls.Add(this.scaleYawTrackBar);
            this.sensorGroupLabel.Name = "sensorGroupLabel";
            this.sensorGroupLabel.TabStop = false;
            // 
            // orderLabel
            // 
            resources.ApplyResources(this.orderLabel, "orderLabel");
            this.orderLabel.Name = "orderLabel";
            // 
            // orderYawComboBox
            // 
            resources.ApplyResources(this.orderYawComboBox, "orderYawComboBox");
            this.orderYawComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.orderYawComboBox.FormattingEnabled = true;
            this.orderYawComboBox.Items.AddRange(new object[] {
            resources.GetString("orderYawComboBox.Items"),
            resources.GetString("orderYawComboBox.Items1"),
            resources.GetString("orderYawComboBox.Items2"),
            resources.GetString("orderYawComboBox.Items3")});
            this.orderYawComboBox.Name = "orderYawComboBox";
            this.orderYawComboBox.SelectedIndexChanged += new System.EventHandler(this.sensorValuesChanged);
            // 
            // orderRollComboBox
            // 
            resources.ApplyResources(this.orderRollComboBox, "orderRollComboBox");
            this.orderRollComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.orderRollComboBox.FormattingEnabled = true;
            this.orderRollComboBox.Items.AddRange(new object[] {
            resources.GetString("orderRollComboBox.Items"),
            resources.GetString("orderRollComboBox.Items1"),
            resources.GetString("orderRollComboBox.Items2"),
            resources.GetString("orderRollComboBox.Items3")});
            this.orderRollComboBox.Name = "orderRollComboBox";
            this.orderRollComboBox.SelectedIndexChanged += new System.EventHandler(this.sensorValuesChanged);
            // 
            // orderPitchComboBox
            // 
            resources.ApplyResources(this.orderPitchComboBox, "orderPitchComboBox");
            this.orderPitchComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.orderPitchComboBox.FormattingEnabled = true;
            this.orderPitchComboBox.Items.AddRange(new object[] {
            resources.GetString("orderPitchComboBox.Items"),
            resources.GetString("orderPitchComboBox.Items1"),
            resources.GetString("orderPitchComboBox.Items2"),
            resources.GetString("orderPitchComboBox.Items3")});
            this.orderPitchComboBox.Name = "orderPitchComboBox";
            this.orderPitchComboBox.SelectedIndexChanged += new System.EventHandler(this.sensorValuesChanged);
            // 
            // inverLabel
            // 
            resources.ApplyResources(this.inverLabel, "inverLabel");
            this.inverLabel.Name = "inverLabel";
            // 
            // invertRollCheckBox
            // 
            resources.ApplyResources(this.invertRollCheckBox, "invertRollCheckBox");
            this.invertRollCheckBox.Name = "invertRollCheckBox";
            this.invertRollCheckBox.UseVisualStyleBackColor = true;
            this.invertRollCheckBox.CheckedChanged += new System.EventHandler(this.sensorValuesChanged);
            // 
            // invertPitchCheckBox
            // 
            resources.ApplyResources(this.invertPitchCheckBox, "invertPitchCheckBox");
            this.invertPitchCheckBox.Name = "invertPitchCheckBox";
            this.invertPitchCheckBox.UseVisualStyleBackColor = true;
            this.invertPitchCheckBox.CheckedChanged += new System.EventHandler(this.sensorValuesChanged);
            // 
            // invertYawCheckBox
            // 
            resources.ApplyResources(this.invertYawCheckBox, "invertYawCheckBox");
            this.invertYawCheckBox.Name = "invertYawCheckBox";
            this.invertYawCheckBox.UseVisualStyleBackColor = true;
            this.invertYawCheckBox.CheckedChanged += new System.EventHandler(this.sensorValuesChanged);
            // 
            // trackIRFixCheckBox
            // 
            resources.ApplyResources(this.trackIRFixCheckBox, "trackIRFixCheckBox");
            this.trackIRFixCheckBox.Name = "trackIRFixCheckBox";
            this.trackIRFixCheckBox.UseVisualStyleBackColor = true;
            // 
            // scaleRollLabel
            // 
            resources.ApplyResources(this.scaleRollLabel, "scaleRollLabel");
            this.scaleRollLabel.Name = "scaleRollLabel";
            // 
            // scaleRollTrackBar
            // 
            resources.ApplyResources(this.scaleRollTrackBar, "scaleRollTrackBar");
            this.scaleRollTrackBar.LargeChange = 20;
            this.scaleRollTrackBar.Maximum = 100;
            this.scaleRollTrackBar.Minimum = 1;
            this.scaleRollTrackBar.Name = "scaleRollTrackBar";
            this.scaleRollTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.scaleRollTrackBar.Value = 1;
            this.scaleRollTrackBar.ValueChanged += new System.EventHandler(this.sensorValuesChanged);
            // 
            // scalePitchLabel
            // 
            resources.ApplyResources(this.scalePitchLabel, "scalePitchLabel");
            this.scalePitchLabel.Name = "scalePitchLabel";
            // 
            // scaleYawLabel
            // 
            resources.ApplyResources(this.scaleYawLabel, "scaleYawLabel");
            this.scaleYawLabel.Name = "scaleYawLabel";
            // 
            // scaleLabel
            // 
            resources.ApplyResources(this.scaleLabel, "scaleLabel");
            this.scaleLabel.Name = "scaleLabel";
            // 
            // scalePitchTrackBar
            // 
            resources.ApplyResources(this.scalePitchTrackBar, "scalePitchTrackBar");
            this.scalePitchTrackBar.LargeChange = 20;
            this.scalePitchTrackBar.Maximum = 100;
            this.scalePitchTrackBar.Minimum = 1;
            this.scalePitchTrackBar.Name = "scalePitchTrackBar";
            this.scalePitchTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.scalePitchTrackBar.Value = 1;
            this.scalePitchTrackBar.ValueChanged += new System.EventHandler(this.sensorValuesChanged);
            // 
            // sensorTypeLabel
            // 
            resources.ApplyResources(this.sensorTypeLabel, "sensorTypeLabel");
            this.sensorTypeLabel.Name = "sensorTypeLabel";
            // 
            // sensorTypeComboBox
            // 
            resources.ApplyResources(this.sensorTypeComboBox, "sensorTypeComboBox");
            this.sensorTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.sensorTypeComboBox.FormattingEnabled = true;
            this.sensorTypeComboBox.Items.AddRange(new object[] {
            resources.GetString("sensorTypeComboBox.Items"),
            resources.GetString("sensorTypeComboBox.Items1"),
            resources.GetString("sensorTypeComboBox.Items2"),
            resources.GetString("sensorTypeComboBox.Items3"),
            resources.GetString("sensorTypeComboBox.Items4"),
            resources.GetString("sensorTypeComboBox.Items5"),
            resources.GetString("sensorTypeComboBox.Items6"),
            resources.GetString("sensorTypeComboBox.Items7")});
            this.sensorTypeComboBox.Name = "sensorTypeComboBox";
            this.sensorTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.sensorTypeComboBox_SelectedIndexChanged);
            // 
            // scaleYawTrackBar
            // 
            resources.ApplyResources(this.scaleYawTrackBar, "scaleYawTrackBar");
            this.scaleYawTrackBar.LargeChange = 20;
            this.scaleYawTrackBar.Maximum = 100;
            this.scaleYawTrackBar.Minimum = 1;
            this.scaleYawTrackBar.Name = "scaleYawTrackBar";
            this.scaleYawTrackBar.TickFrequency = 0;
            this.scaleYawTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.scaleYawTrackBar.Value = 1;
            this.scaleYawTrackBar.ValueChanged += new System.EventHandler(this.sensorValuesChanged);
            // 
            // sensorControlsGroupLabel
            // 
            resources.ApplyResources(this.sensorControlsGroupLabel, "sensorControlsGroupLabel");
            this.sensorControlsGroupLabel.Controls.Add(this.sensorResetActionLabel);
            this.sensorControlsGroupLabel.Controls.Add(this.sensorResetActionButton);
            this.sensorControlsGroupLabel.Controls.Add(this.ignoreActionLabel);
            this.sensorControlsGroupLabel.Controls.Add(this.ignoreActionButton);
            this.sensorControlsGroupLabel.Controls.Add(this.rightActionLabel);
            this.sensorControlsGroupLabel.Controls.Add(this.leftActionLabel);
            this.sensorControlsGroupLabel.Controls.Add(this.rightActionButton);
            this.sensorControlsGroupLabel.Controls.Add(this.leftActionButton);
            this.sensorControlsGroupLabel.Name = "sensorControlsGroupLabel";
            this.sensorControlsGroupLabel.TabStop = false;
            // 
            // sensorResetActionLabel
            // 
            resources.ApplyResources(this.sensorResetActionLabel, "sensorResetActionLabel");
            this.sensorResetActionLabel.Name = "sensorResetActionLabel";
            // 
            // sensorResetActionButton
            // 
            resources.ApplyResources(this.sensorResetActionButton, "sensorResetActionButton");
            this.sensorResetActionButton.Name = "sensorResetActionButton";
            this.sensorResetActionButton.UseVisualStyleBackColor = true;
            this.sensorResetActionButton.Click += new System.EventHandler(this.sensorResetActionButton_Click);
            // 
            // ignoreActionLabel
            // 
            resources.ApplyResources(this.ignoreActionLabel, "ignoreActionLabel");
            this.ignoreActionLabel.Name = "ignoreActionLabel";
            // 
            // ignoreActionButton
            // 
            resources.ApplyResources(this.ignoreActionButton, "ignoreActionButton");
            this.ignoreActionButton.Name = "ignoreActionButton";
            this.ignoreActionButton.UseVisualStyleBackColor = true;
            this.ignoreActionButton.Click += new System.EventHandler(this.ignoreActionButton_Click);
            // 
            // rightActionLabel
            // 
            resources.ApplyResources(this.rightActionLabel, "rightActionLabel");
            this.rightActionLabel.Name = "rightActionLabel";
            // 
            // leftActionLabel
            // 
            resources.ApplyResources(this.leftActionLabel, "leftActionLabel");
            this.leftActionLabel.Name = "leftActionLabel";
            // 
            // rightActionButton
            // 
            resources.ApplyResources(this.rightActionButton, "rightActionButton");
            this.rightActionButton.Name = "rightActionButton";
            this.rightActionButton.UseVisualStyleBackColor = true;
            this.rightActionButton.Click += new System.EventHandler(this.rightActionButton_Click);
            // 
            // leftActionButton
            // 
            resources.ApplyResources(this.leftActionButton, "leftActionButton");
            this.leftActionButton.Name = "leftActionButton";
            this.leftActionButton.UseVisualStyleBackColor = true;
            this.leftActionButton.Click += new System.EventHandler(this.leftActionButton_Click);
            // 
            // lensResetActionLabel
            // 
            resources.ApplyResources(this.lensResetActionLabel, "lensResetActionLabel");
            this.lensResetActionLabel.Name = "lensResetActionLabel";
            // 
            // lensResetActionButton
            // 
            resources.ApplyResources(this.lensResetActionButton, "lensResetActionButton");
            this.lensResetActionButton.Name = "lensResetActionButton";
            this.lensResetActionButton.UseVisualStyleBackColor = true;
            this.lensResetActionButton.Click += new System.EventHandler(this.lensResetActionButton_Click);
            // 
            // lessActionLabel
            // 
            resources.ApplyResources(this.lessActionLabel, "lessActionLabel");
            this.lessActionLabel.Name = "lessActionLabel";
            // 
            // lessActionButton
            // 
            resources.ApplyResources(this.lessActionButton, "lessActionButton");
            this.lessActionButton.Name = "lessActionButton";
            this.lessActionButton.UseVisualStyleBackColor = true;
            this.lessActionButton.Click += new System.EventHandler(this.lessActionButton_Click);
            // 
            // moreActionLabel
            // 
            resources.ApplyResources(this.moreActionLabel, "moreActionLabel");
            this.moreActionLabel.Name = "moreActionLabel";
            // 
            // moreActionButton
            // 
            resources.ApplyResources(this.moreActionButton, "moreActionButton");
            this.moreActionButton.Name = "moreActionButton";
            this.moreActionButton.UseVisualStyleBackColor = true;
            this.moreActionButton.Click += new System.EventHandler(this.moreActionButton_Click);
            // 
            // calibrateActionLabel
            // 
            resources.ApplyResources(this.calibrateActionLabel, "calibrateActionLabel");
            this.calibrateActionLabel.Name = "calibrateActionLabel";
            // 
            // calibrateActionButton
            // 
            resources.ApplyResources(this.calibrateActionButton, "calibrateActionButton");
            this.calibrateActionButton.Name = "calibrateActionButton";
            this.calibrateActionButton.UseVisualStyleBackColor = true;
            this.calibrateActionButton.Click += new System.EventHandler(this.calibrateActionButton_Click);
            // 
            // lensCalibrationGroupLabel
            // 
            resources.ApplyResources(this.lensCalibrationGroupLabel, "lensCalibrationGroupLabel");
            this.lensCalibrationGroupLabel.Controls.Add(this.lensResetActionLabel);
            this.lensCalibrationGroupLabel.Controls.Add(this.calibrateActionButton);
            this.lensCalibrationGroupLabel.Controls.Add(this.lensResetActionButton);
            this.lensCalibrationGroupLabel.Controls.Add(this.calibrateActionLabel);
            this.lensCalibrationGroupLabel.Controls.Add(this.lessActionLabel);
            this.lensCalibrationGroupLabel.Controls.Add(this.moreActionButton);
            this.lensCalibrationGroupLabel.Controls.Add(this.lessActionButton);
            this.lensCalibrationGroupLabel.Controls.Add(this.moreActionLabel);
            this.lensCalibrationGroupLabel.Name = "lensCalibrationGroupLabel";
            this.lensCalibrationGroupLabel.TabStop = false;
            // 
            // helpGroupLabel
            // 
            resources.ApplyResources(this.helpGroupLabel, "helpGroupLabel");
            this.helpGroupLabel.Controls.Add(this.helpLabel);
            this.helpGroupLabel.Name = "helpGroupLabel";
            this.helpGroupLabel.TabStop = false;
            // 
            // helpLabel
            // 
            resources.ApplyResources(this.helpLabel, "helpLabel");
            this.helpLabel.Name = "helpLabel";
            // 
            // notificationsGroupLabel
            // 
            resources.ApplyResources(this.notificationsGroupLabel, "notificationsGroupLabel");
            this.notificationsGroupLabel.Controls.Add(this.consoleImage);
            this.notificationsGroupLabel.Controls.Add(this.notificationHighLabel);
            this.notificationsGroupLabel.Controls.Add(this.notificationLowLabel);
            this.notificationsGroupLabel.Name = "notificationsGroupLabel";
            this.notificationsGroupLabel.TabStop = false;
            // 
            // consoleImage
            // 
            resources.ApplyResources(this.consoleImage, "consoleImage");
            this.consoleImage.Name = "consoleImage";
            this.consoleImage.TabStop = false;
            this.consoleImage.Click += new System.EventHandler(this.consoleImage_Click);
            // 
            // notificationHighLabel
            // 
            resources.ApplyResources(this.notificationHighLabel, "notificationHighLabel");
            this.notificationHighLabel.Name = "notificationHighLabel";
            // 
            // notificationLowLabel
            // 
            resources.ApplyResources(this.notificationLowLabel, "notificationLowLabel");
            this.notificationLowLabel.Name = "notificationLowLabel";
            // 
            // bigSwitchButton
            // 
            resources.ApplyResources(this.bigSwitchButton, "bigSwitchButton");
            this.bigSwitchButton.Name = "bigSwitchButton";
            this.bigSwitchButton.UseVisualStyleBackColor = true;
            // 
            // menuStrip
            // 
            resources.ApplyResources(this.menuStrip, "menuStrip");
            this.menuStrip.BackColor = System.Drawing.SystemColors.ControlLight;
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1});
            this.menuStrip.Name = "menuStrip";
            // 
            // toolStripMenuItem1
            // 
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            this.toolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.loadToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.saveAsToolStripMenuItem,
            this.helpToolStripMenuItem,
            this.aboutToolStripMenuItem1});
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            // 
            // loadToolStripMenuItem
            // 
            resources.ApplyResources(this.loadToolStripMenuItem, "loadToolStripMenuItem");
            this.loadToolStripMenuItem.Name = "loadToolStripMenuItem";
            this.loadToolStripMenuItem.Click += new System.EventHandler(this.loadToolStripMenuItem_Click);
            // 
            // saveToolStripMenuItem
            // 
            resources.ApplyResources(this.saveToolStripMenuItem, "saveToolStripMenuItem");
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // saveAsToolStripMenuItem
            // 
            resources.ApplyResources(this.saveAsToolStripMenuItem, "saveAsToolStripMenuItem");
            this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
            this.saveAsToolStripMenuItem.Click += new System.EventHandler(this.saveAsToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Click += new System.EventHandler(this.helpToolStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem1
            // 
            resources.ApplyResources(this.aboutToolStripMenuItem1, "aboutToolStripMenuItem1");
            this.aboutToolStripMenuItem1.Name = "aboutToolStripMenuItem1";
            this.aboutToolStripMenuItem1.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // statsLabel
            // 
            resources.ApplyResources(this.statsLabel, "statsLabel");
            this.statsLabel.BackColor = System.Drawing.SystemColors.ControlLight;
            this.statsLabel.Name = "statsLabel";
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CausesValidation = false;
            this.Controls.Add(this.statsLabel);
            this.Controls.Add(this.menuStrip);
            this.Controls.Add(this.notificationsGroupLabel);
            this.Controls.Add(this.bigSwitchButton);
            this.Controls.Add(this.helpGroupLabel);
            this.Controls.Add(this.lensCalibrationGroupLabel);
            this.Controls.Add(this.sensorControlsGroupLabel);
            this.Controls.Add(this.sensorGroupLabel);
            this.Controls.Add(this.fastResamplingCheckBox);
            this.Controls.Add(this.videoGroupLabel);
            this.Controls.Add(this.networkGroupLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.networkGroupLabel.ResumeLayout(false);
            this.networkGroupLabel.PerformLayout();
            this.videoGroupLabel.ResumeLayout(false);
            this.videoGroupLabel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.borderFixTrackBar)).EndInit();
            this.sensorGroupLabel.ResumeLayout(false);
            this.sensorGroupLabel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.scaleRollTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.scalePitchTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.scaleYawTrackBar)).EndInit();
            this.sensorControlsGroupLabel.ResumeLayout(false);
            this.sensorControlsGroupLabel.PerformLayout();
            this.lensCalibrationGroupLabel.ResumeLayout(false);
            this.lensCalibrationGroupLabel.PerformLayout();
            this.helpGroupLabel.ResumeLayout(false);
            this.notificationsGroupLabel.ResumeLayout(false);
            this.notificationsGroupLabel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.consoleImage)).EndInit();
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
            ldr.ResourceLoader.load_resources(this);
        }

        private System.Windows.Forms.GroupBox networkGroupLabel;
        private System.Windows.Forms.CheckBox wifiHotspotCheckBox;
        private System.Windows.Forms.Label hotspotSsidLabel;
        private System.Windows.Forms.TextBox hotspotSsidTextBox;
        private System.Windows.Forms.Label hotspotPwdLabel;
        private System.Windows.Forms.TextBox hotspotPwdTextBox;
        private System.Windows.Forms.Label videoPortLabel;
        private System.Windows.Forms.TextBox videoPortTextBox;
        private System.Windows.Forms.Label sensorPortLabel;
        private System.Windows.Forms.TextBox sensorPortTextBox;
        private System.Windows.Forms.GroupBox videoGroupLabel;
        private System.Windows.Forms.CheckBox captureCursorCheckBox;
        private System.Windows.Forms.Label captureModeLabel;
        private System.Windows.Forms.ComboBox captureModeComboBox;
        private System.Windows.Forms.ComboBox qualityComboBox;
        private System.Windows.Forms.Label borderFixLabel;
        /// <summary>
        /// Range 0 to 20, from Maximum 20 and the default Minimum of 0. deserialiseJson relies on
        /// this range when it assigns Value.
        /// </summary>
        private System.Windows.Forms.TrackBar borderFixTrackBar;
        /// <summary>
        /// Added directly to the form rather than inside the video group box, although it is saved
        /// and locked like the video settings.
        /// </summary>
        private System.Windows.Forms.CheckBox fastResamplingCheckBox;
        private System.Windows.Forms.Label qualityLabel;
        private System.Windows.Forms.TextBox maxFrameRateTextBox;
        private System.Windows.Forms.Label maxFrameRateLabel;
        private System.Windows.Forms.GroupBox sensorGroupLabel;
        private System.Windows.Forms.Label orderLabel;
        /// <summary>
        /// Each of the three order combos has four items, and index 3, the last, is the one
        /// getSettings treats as an unused axis.
        /// </summary>
        private System.Windows.Forms.ComboBox orderYawComboBox;
        private System.Windows.Forms.ComboBox orderRollComboBox;
        private System.Windows.Forms.ComboBox orderPitchComboBox;
        private System.Windows.Forms.Label inverLabel;
        private System.Windows.Forms.CheckBox invertRollCheckBox;
        private System.Windows.Forms.CheckBox invertPitchCheckBox;
        private System.Windows.Forms.CheckBox invertYawCheckBox;
        private System.Windows.Forms.CheckBox trackIRFixCheckBox;
        private System.Windows.Forms.Label scaleRollLabel;
        /// <summary>
        /// The three scale trackbars run from 1 to 100 and start at 1, so a used axis never has a
        /// zero scale before inversion.
        /// </summary>
        private System.Windows.Forms.TrackBar scaleRollTrackBar;
        private System.Windows.Forms.Label scalePitchLabel;
        private System.Windows.Forms.Label scaleYawLabel;
        private System.Windows.Forms.Label scaleLabel;
        private System.Windows.Forms.TrackBar scalePitchTrackBar;
        private System.Windows.Forms.Label sensorTypeLabel;
        /// <summary>
        /// Eight items. Its index is compared with UIConsts.SENSOR_TRACKIR to decide whether the
        /// TrackIR fix box can be used.
        /// </summary>
        private System.Windows.Forms.ComboBox sensorTypeComboBox;
        private System.Windows.Forms.TrackBar scaleYawTrackBar;
        private System.Windows.Forms.GroupBox sensorControlsGroupLabel;
        private System.Windows.Forms.Label sensorResetActionLabel;
        private System.Windows.Forms.Button sensorResetActionButton;
        private System.Windows.Forms.Label ignoreActionLabel;
        private System.Windows.Forms.Button ignoreActionButton;
        private System.Windows.Forms.Label rightActionLabel;
        private System.Windows.Forms.Label leftActionLabel;
        private System.Windows.Forms.Button rightActionButton;
        private System.Windows.Forms.Button leftActionButton;
        private System.Windows.Forms.Label lensResetActionLabel;
        private System.Windows.Forms.Button lensResetActionButton;
        private System.Windows.Forms.Label lessActionLabel;
        private System.Windows.Forms.Button lessActionButton;
        private System.Windows.Forms.Label moreActionLabel;
        private System.Windows.Forms.Button moreActionButton;
        private System.Windows.Forms.Label calibrateActionLabel;
        private System.Windows.Forms.Button calibrateActionButton;
        private System.Windows.Forms.GroupBox lensCalibrationGroupLabel;
        private System.Windows.Forms.GroupBox helpGroupLabel;
        private System.Windows.Forms.Label helpLabel;
        private System.Windows.Forms.GroupBox notificationsGroupLabel;
        /// <summary>
        /// Clicking it opens or closes the debug console through consoleImage_Click.
        /// </summary>
        private System.Windows.Forms.PictureBox consoleImage;
        private System.Windows.Forms.Label notificationHighLabel;
        private System.Windows.Forms.Label notificationLowLabel;
        /// <summary>
        /// No Click handler is attached in InitializeComponent, so setBigSwitch_Click supplies it,
        /// and the setForm state methods change its image.
        /// </summary>
        private System.Windows.Forms.Button bigSwitchButton;
        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem loadToolStripMenuItem;
        /// <summary>
        /// Disabled in the constructor and enabled by updateLastFilePath once a file path is known.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveAsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem1;
        /// <summary>
        /// Shows INFO_STATS messages and also serves as the BeginInvoke target for debug console
        /// writes.
        /// </summary>
        private System.Windows.Forms.Label statsLabel;
        private System.Windows.Forms.Label fake3DLabel;
        private System.Windows.Forms.ComboBox fake3DComboBox;
        private System.Windows.Forms.TextBox forcedIPTextBox;
        private System.Windows.Forms.CheckBox forcedIPCheckBox;
        private System.Windows.Forms.CheckBox motionBoostCheckBox;
    }
}
