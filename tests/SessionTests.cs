/*
 * Runs whole sessions and their parts. The service is started by the big switch and meets either
 * the Phone on its own thread or a test socket that plays the phone's end of the handshake. The
 * tests cover an announced session, a forced-IP session, a wrong handshake, TCPConnectionManager's
 * close and read behaviour, a sensor connection dropped without its stop byte, and the screen
 * capture's region, scaling, frame rate and cursor drawing. A session's end is read from the video
 * port box being enabled again and from the high notification.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using phone;
using tglib;
using tglib.data;
using tglib.network;
using tgui;
using tgui.forms;
using Xunit;

namespace tests
{
    public class SessionTests
    {
        [Fact]
        public void anAutoDetectedSessionStreamsFramesAndMappedSensorValuesUntilTheBigSwitch()
        {
            MainForm form = App.start();
            // Fake 3D on; its reset command is then expected among the phone's commands.
            App.find<ComboBox>(form, "fake3DComboBox").SelectedIndex = SharedConsts.FAKE3D_ENABLED;
            // yaw to the pitch output at scale 20 (x2), pitch to the yaw output at scale 1 (x1.05)
            App.find<ComboBox>(form, "orderYawComboBox").SelectedIndex = 1;
            App.find<ComboBox>(form, "orderPitchComboBox").SelectedIndex = 0;
            App.find<TrackBar>(form, "scaleYawTrackBar").Value = 20;
            Thread[] worker = new Thread[1];
            // An announcing phone that sends yaw 10 and pitch 5 in every sensor packet.
            Phone phone = App.phone(form, 0, worker, true, new float[] { 10, 5, 0 });

            App.click(form, "bigSwitchButton");
            // The port box locks as soon as the switch is on.
            Assert.False(App.find<TextBox>(form, "videoPortTextBox").Enabled);
            App.waitFor(() => phone.saved.Count >= 2);

            JObject answer = JObject.Parse(phone.answer);
            using (SHA1 sha = SHA1.Create())
            {
                // The answer's code is the Base64 SHA1 of the phone's reference followed by the
                // suffix, with the suffix appended again.
                String hash = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(phone.reference + "_defaulttglib")));
                Assert.Equal(hash + "_defaulttglib", (String)answer["code"]);
            }
            using (Image frame = Image.FromFile(phone.saved[1]))
            {
                Assert.Equal(ImageFormat.Jpeg, frame.RawFormat);
                // The saved frame must be a JPEG of 200 by 240.
                Assert.Equal(new Size(200, 240), frame.Size);
            }
            Assert.Contains(SharedConsts.CMD_IMAGE_RESET_FAKE3D << 24, phone.commands);
            // Traced through the mapping: yaw 10 goes to the pitch output times 2, giving 20 at
            // index 4, and pitch 5 goes to the yaw output times 1.05, giving 5.25 at index 3.
            App.waitFor(() => UIManager.tgManager.getSensorData()[4] == 20);
            Assert.Equal(5.25, UIManager.tgManager.getSensorData()[3], 3);
            // A command sent from the manager reaches the phone as its code shifted left 24 bits,
            // with value 0.
            UIManager.tgManager.sendCmd(SharedConsts.CMD_SENSOR_RESET, 0);
            App.waitFor(() => phone.commands.Contains(SharedConsts.CMD_SENSOR_RESET << 24));
            App.waitFor(() => App.find<Label>(form, "statsLabel").Text.Contains("sensor"));

            App.click(form, "bigSwitchButton");
            App.waitFor(() => App.find<TextBox>(form, "videoPortTextBox").Enabled);
            Assert.True(worker[0].Join(5000));
        }

        [Fact]
        public void aForcedIpReachesAPhoneThatDoesNotAnnounceAndTheSessionEndsWithThePhone()
        {
            MainForm form = App.start();
            App.find<CheckBox>(form, "forcedIPCheckBox").Checked = true;
            App.find<TextBox>(form, "forcedIPTextBox").Text = IPAddress.Loopback.ToString();
            Thread[] worker = new Thread[1];
            // Three frames and no announcement, so the server must reach the phone at the forced
            // address.
            Phone phone = App.phone(form, 3, worker, false);

            App.click(form, "bigSwitchButton");

            // After its third frame the phone sends 42 and closes the video connection, so its
            // thread ends by itself. The service then stops and reports the client as having
            // stopped.
            Assert.True(worker[0].Join(20000));
            Assert.Equal(3, phone.saved.Count);
            App.waitFor(() => App.find<TextBox>(form, "videoPortTextBox").Enabled);
            Assert.Equal("Client stopped requesting data", App.find<Label>(form, "notificationHighLabel").Text);
        }

        [Fact]
        public void aWrongHandshakeGetsNoSession()
        {
            MainForm form = App.start();
            App.find<CheckBox>(form, "forcedIPCheckBox").Checked = true;
            App.find<TextBox>(form, "forcedIPTextBox").Text = IPAddress.Loopback.ToString();
            // New ports are set before the listener reads its port from the box.
            App.newPorts(form);
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(App.find<TextBox>(form, "videoPortTextBox").Text));
            listener.Start();

            App.click(form, "bigSwitchButton");
            using (Socket socket = listener.AcceptSocket())
            {
                // Answers the challenge with 20 zero bytes instead of the hash.
                handshake(socket, false);
                // The service stops while this socket is still open, so the stop comes from the
                // handshake and not from a closed connection.
                App.waitFor(() => App.find<TextBox>(form, "videoPortTextBox").Enabled);
            }
            listener.Stop();

            Assert.Equal("Handshake error", App.find<Label>(form, "notificationHighLabel").Text);
        }

        [Fact]
        public void aConnectionClosesItselfOnAFailedHandshakeAndReadsNoByteOnceThePeerHasClosed()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Consumer consumer = new Consumer();
            TCPConnectionManager connection = new TCPConnectionManager();
            connection.setup(new TGManager().dataBridge, consumer, IPAddress.Loopback.ToString(), ((IPEndPoint)listener.LocalEndpoint).Port, "test");
            connection.begin();
            using (Socket peer = listener.AcceptSocket())
            {
                // A Receive returning 0 within five seconds shows that the manager closed the
                // socket after the wrong answer; a timeout would throw instead.
                peer.ReceiveTimeout = 5000;
                handshake(peer, false);
                Assert.Equal(0, peer.Receive(new byte[1]));
            }

            // A second begin on the same manager connects again.
            connection.begin();
            using (Socket peer = listener.AcceptSocket())
            {
                handshake(peer, true);
                // The consumer is told of the connection only after a right handshake.
                App.waitFor(() => consumer.connection != null);
                // One byte is sent, then disposing the socket closes it: read gives 7, then 0 once
                // the peer is gone.
                peer.Send(new byte[] { 7 });
            }
            Assert.Equal(7, connection.read());
            Assert.Equal(0, connection.read());
            connection.end();
            listener.Stop();
        }

        [Fact]
        public void aSensorConnectionThatDropsWithoutItsStopByteEndsTheSession()
        {
            MainForm form = App.start();
            App.find<CheckBox>(form, "forcedIPCheckBox").Checked = true;
            App.find<TextBox>(form, "forcedIPTextBox").Text = IPAddress.Loopback.ToString();
            App.newPorts(form);
            TcpListener video = new TcpListener(IPAddress.Loopback, int.Parse(App.find<TextBox>(form, "videoPortTextBox").Text));
            TcpListener sensor = new TcpListener(IPAddress.Loopback, int.Parse(App.find<TextBox>(form, "sensorPortTextBox").Text));
            video.Start();
            sensor.Start();

            App.click(form, "bigSwitchButton");
            using (Socket config = video.AcceptSocket())
            {
                handshake(config, true);
                // Config with width, height and ref; the server's answer is never read here.
                config.Send(Encoding.UTF8.GetBytes(new JObject { { "width", 64 }, { "height", 64 }, { "ref", "r" } }.ToString()));
                using (Socket packets = sensor.AcceptSocket())
                {
                    handshake(packets, true);
                    // One 31-byte packet led by 33, like the Phone's sensor packets. The socket
                    // then closes without the 31-byte packet led by 42 that the Phone sends when
                    // it ends.
                    byte[] packet = new byte[31];
                    packet[0] = 33;
                    packets.Send(packet);
                }
                App.waitFor(() => App.find<TextBox>(form, "videoPortTextBox").Enabled);
            }
            video.Stop();
            sensor.Stop();

            Assert.Equal("Client stopped requesting data", App.find<Label>(form, "notificationHighLabel").Text);
        }

        // the phone's side of the handshake: the version back, then the challenge's answer or a wrong one
        private static void handshake(Socket socket, bool right)
        {
            // One buffer first carries the version byte back, then holds the salt.
            byte[] version = new byte[1];
            socket.Receive(version);
            socket.Send(version);
            socket.Receive(version);
            using (SHA1 sha = SHA1.Create())
            {
                // The right answer is SHA1 of "null" and the salt's decimal text, as the Phone
                // computes it; the wrong one is 20 zero bytes, SHA1's length.
                socket.Send(right ? sha.ComputeHash(Encoding.UTF8.GetBytes("null" + version[0])) : new byte[20]);
            }
        }

        private class Consumer : ConnectionConsumer
        {
            /// <summary>
            /// Volatile, so the waitFor reads see the value the connection manager writes.
            /// </summary>
            internal volatile ConnectionManager connection;

            public void connected(ConnectionManager connection)
            {
                this.connection = connection;
            }

            /// <summary>
            /// Failures are ignored; the test judges by the peer's socket instead.
            /// </summary>
            public void notConnected(String reason)
            {
            }
        }

        [Fact]
        public void theCaptureTakesTheModesRegionLessTheBorderScaledToThePhoneAtTheFrameRate()
        {
            MainForm form = App.start();
            // A border of 5 trims 5 pixels off each side, a frame rate of 2 allows one frame per
            // half second, and the target is 200 by 100.
            App.find<TrackBar>(form, "borderFixTrackBar").Value = 5;
            App.find<TextBox>(form, "maxFrameRateTextBox").Text = "2";
            UIManager.tgManager.settings.targetWidth = 200;
            UIManager.tgManager.settings.targetHeight = 100;
            Rectangle screen = Screen.PrimaryScreen.Bounds;
            Cursor.Position = new Point(640, 400);
            // Modes 0 to 3 are the primary screen, the whole virtual screen, the screen under the
            // cursor, and a 200 by 100 area centred on the cursor, where (640, 400) gives a corner
            // of (540, 350).
            Rectangle[] regions = { screen, SystemInformation.VirtualScreen, Screen.FromPoint(Cursor.Position).Bounds, new Rectangle(540, 350, 200, 100) };

            for (int mode = 0; mode < regions.Length; mode++)
            {
                App.find<ComboBox>(form, "captureModeComboBox").SelectedIndex = mode;
                UIManager.screenCapture.start(form.getSettings());
                // Inflate(-5, -5) shrinks the expected area by the border on every side.
                regions[mode].Inflate(-5, -5);
                Assert.Equal(regions[mode], UIManager.screenCapture.getRegion());
            }
            // the area stays on the screen at its edge
            Cursor.Position = new Point(10, screen.Bottom - 10);
            // Mode 3 follows the cursor without a new start. Centred on (10, bottom-10), the area
            // would cross the left and bottom edges, so with the screen's left at 0 it moves to
            // (0, bottom-100), and the border makes (5, bottom-95, 190, 90).
            Assert.Equal(new Rectangle(5, screen.Bottom - 95, 190, 90), UIManager.screenCapture.getRegion());

            // The frame is scaled to the target size. A second capture at once gets null under the
            // 2 fps limit, and after 500 ms another is allowed.
            Bitmap frame = UIManager.screenCapture.capture();
            Assert.Equal(new Size(200, 100), frame.Size);
            Assert.Null(UIManager.screenCapture.capture());
            Thread.Sleep(500);
            Assert.NotNull(UIManager.screenCapture.capture());
        }

        [Fact]
        public void theCursorIsDrawnIntoTheFrameOnlyWhenAsked()
        {
            MainForm form = App.start();
            // A mode 3 area near the bottom-left of the primary screen, scaled to 64 by 64.
            App.find<ComboBox>(form, "captureModeComboBox").SelectedIndex = 3;
            App.find<CheckBox>(form, "fastResamplingCheckBox").Checked = true;
            UIManager.tgManager.settings.targetWidth = 64;
            UIManager.tgManager.settings.targetHeight = 64;
            Cursor.Position = new Point(200, Screen.PrimaryScreen.Bounds.Bottom - 100);

            int[] changed = new int[2];
            // Counts the pixels that differ from the top-left one, first without the cursor and
            // then with it: none differ without it, and more than 20 differ with it.
            for (int drawn = 0; drawn < 2; drawn++)
            {
                App.find<CheckBox>(form, "captureCursorCheckBox").Checked = drawn == 1;
                UIManager.screenCapture.start(form.getSettings());
                Bitmap frame = UIManager.screenCapture.capture();
                for (int x = 0; x < 64; x++)
                {
                    for (int y = 0; y < 64; y++)
                    {
                        changed[drawn] += frame.GetPixel(x, y) == frame.GetPixel(0, 0) ? 0 : 1;
                    }
                }
            }

            Assert.Equal(0, changed[0]);
            Assert.True(changed[1] > 20);
        }
    }
}
