/*
 * Checks each sensor output without a phone. A session is started for the chosen sensor type,
 * readings are pushed straight into the data bridge, and the cursor, the FreeTrack shared memory
 * or the opentrack UDP port is read back. The last test instead runs a Phone whose answer asks for
 * no sensor stream. start and stop bracket each test so the next one finds the service stopped.
 */
using System;
using System.Drawing;
using System.Linq;
using System.IO.MemoryMappedFiles;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using phone;
using tgui;
using tgui.data;
using tgui.forms;
using Xunit;

namespace tests
{
    /// <summary>
    /// Sensor updates through the callback that the big switch gives TGManager.
    /// </summary>
    public class SensorOutputTests
    {
        // the service started (waiting for a phone) with the sensor type
        private static MainForm start(int sensorType, bool fix = false)
        {
            MainForm form = App.start();
            App.newPorts(form);
            App.find<ComboBox>(form, "sensorTypeComboBox").SelectedIndex = sensorType;
            // The TrackIR fix stays off unless a test asks for it.
            App.find<CheckBox>(form, "trackIRFixCheckBox").Checked = fix;
            App.click(form, "bigSwitchButton");
            return form;
        }

        private static void stop(MainForm form)
        {
            App.click(form, "bigSwitchButton");
            // The port box being enabled again marks the service as stopped.
            App.waitFor(() => App.find<TextBox>(form, "videoPortTextBox").Enabled);
        }

        internal static void sensor(float yaw, float pitch, float roll)
        {
            // Six values, three zeros ahead of yaw, pitch and roll, passed with six zero bytes.
            UIManager.tgManager.dataBridge.notifySensorData(new float[] { 0, 0, 0, yaw, pitch, roll }, new byte[6]);
        }

        private static float[] freeTrack(int offset)
        {
            // CreateOrOpen attaches to the mapping if the service has made it. The int at offset 0
            // is read as the data id, and three floats follow from the given offset.
            using (MemoryMappedViewAccessor memory = MemoryMappedFile.CreateOrOpen("FT_SharedMem", 256).CreateViewAccessor())
            {
                return new float[] { memory.ReadInt32(0), memory.ReadSingle(offset), memory.ReadSingle(offset + 4), memory.ReadSingle(offset + 8) };
            }
        }

        [Fact]
        public void theMouseMovesRightAsYawGrowsAndUpAsPitchGrows()
        {
            MainForm form = start(UIConsts.SENSOR_MOUSE);
            Cursor.Position = new Point(600, 400);

            // Yaw 0 to 2 moves the cursor 20 pixels right and pitch 0 to 1 moves it 10 up, 10
            // pixels a degree, taking (600, 400) to (620, 390).
            sensor(0, 0, 0);
            sensor(2, 1, 0);

            Assert.Equal(new Point(620, 390), Cursor.Position);
            stop(form);
        }

        [Fact]
        public void freeTrackMemoryHoldsTheAnglesInRadiansWithAGrowingDataId()
        {
            MainForm form = start(UIConsts.SENSOR_FREETRACK);

            sensor(30, -15, 10);
            // Both blocks are read between the two readings. 30, -15 and 10 degrees are π/6, -π/12
            // and π/18 radians, the block at 36 repeats the one at 12, and the second reading
            // raises the id by one.
            float[] data = freeTrack(12), raw = freeTrack(36);
            sensor(30, -15, 10);

            Assert.Equal(new[] { Math.PI / 6, -Math.PI / 12, Math.PI / 18 }, new double[] { data[1], data[2], data[3] }, new Near());
            Assert.Equal(data, raw);
            Assert.Equal(data[0] + 1, freeTrack(12)[0]);
            stop(form);
        }

        [Fact]
        public void theTrackIRFixFlipsYawAndRollForTrackIROnly()
        {
            MainForm form = start(UIConsts.SENSOR_TRACKIR, true);
            // With the fix, yaw and roll change sign while pitch stays -π/12.
            sensor(30, -15, 10);
            Assert.Equal(new[] { -Math.PI / 6, -Math.PI / 12, -Math.PI / 18 }, new double[] { freeTrack(12)[1], freeTrack(12)[2], freeTrack(12)[3] }, new Near());
            stop(form);

            form = start(UIConsts.SENSOR_TRACKIR_MOUSE, true);
            // The same fix on the TrackIR mouse type leaves yaw at +π/6.
            sensor(30, -15, 10);
            Assert.Equal(Math.PI / 6, freeTrack(12)[1], 5);
            stop(form);
        }

        [Fact]
        public void openTrackGetsSixLittleEndianDoublesAndTheMouseItsPart()
        {
            // Bound before the session starts, so no packet arrives before anyone listens.
            using (UdpClient listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, SensorOutput.OPENTRACK_PORT)))
            {
                MainForm form = start(UIConsts.SENSOR_OPENTRACK_MOUSE);
                Cursor.Position = new Point(600, 400);
                sensor(0, 0, 0);
                sensor(30, -15, 10);

                IPEndPoint from = null;
                // The first packet carries the zero reading and is dropped. The second carries the
                // angles as six 8-byte doubles, the first three zero.
                listener.Receive(ref from);
                byte[] packet = listener.Receive(ref from);
                Assert.Equal(48, packet.Length);
                Assert.Equal(new double[] { 0, 0, 0, 30, -15, 10 }, new[] { 0, 1, 2, 3, 4, 5 }.Select(i => BitConverter.ToDouble(packet, 8 * i)));
                // The mouse part moves at 10 pixels a degree: yaw 30 gives 300 pixels right and
                // pitch -15 gives 150 down, taking (600, 400) to (900, 550).
                Assert.Equal(new Point(900, 550), Cursor.Position);
                stop(form);
            }
        }

        [Fact]
        public void noneGivesNoSensorConnectionButStillStreamsUntilTheWindowCloses()
        {
            MainForm form = App.start();
            App.find<ComboBox>(form, "sensorTypeComboBox").SelectedIndex = UIConsts.SENSOR_NONE;
            Thread[] worker = new Thread[1];
            // A frame count of 0 makes the phone ask for frames until the server ends.
            Phone phone = App.phone(form, 0, worker);

            App.click(form, "bigSwitchButton");
            App.waitFor(() => phone.saved.Count >= 2);

            Assert.Equal("none", (String)JObject.Parse(phone.answer)["sensorstream"]);
            // The answer declines the sensor stream, so the phone never accepts a sensor
            // connection.
            Assert.False(phone.sensorConnected);
            // Closing the window ends the streaming session, and the phone's thread then finishes.
            App.raise(form, "OnFormClosing", new FormClosingEventArgs(CloseReason.UserClosing, false));
            Assert.True(worker[0].Join(5000));
        }

        /// <summary>
        /// Equal within 1e-5, enough for the float rounding of the radian values. The hash is the
        /// same for every value, so it never separates two values this comparer calls equal.
        /// </summary>
        private class Near : System.Collections.Generic.IEqualityComparer<double>
        {
            public bool Equals(double a, double b)
            {
                return Math.Abs(a - b) < 1e-5;
            }

            public int GetHashCode(double value)
            {
                return 0;
            }
        }
    }
}
