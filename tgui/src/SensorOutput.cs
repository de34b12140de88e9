using System;
using System.Drawing;
using System.IO.MemoryMappedFiles;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using tgui.data;

namespace tgui
{
    /// <summary>
    /// Hands each sensor update (x, y, z, yaw, pitch, roll) to the output that the sensor type
    /// names: the mouse, the FreeTrack shared memory (which TrackIR games read through a bridge),
    /// or OpenTrack's UDP input.
    /// </summary>
    internal class SensorOutput
    {
        internal const float PIXELS_PER_DEGREE = 10;
        internal const String OPENTRACK_HOST = "127.0.0.1";
        internal const int OPENTRACK_PORT = 4242;
        // FreeTrack memory: DataID, CamWidth, CamHeight, then yaw, pitch, roll, x, y, z and the
        // same six as raw values, as 4-byte values
        private const int FT_SIZE = 256, FT_DATA = 12, FT_RAW = 36;

        // added to the yaw (LEFT, RIGHT and SENSOR_RESET actions)
        internal float yawOffset = 0;
        // no output while paused (IGNORE action)
        internal bool paused = false;

        private int sensorType;
        private bool tirFix;
        private int[] lastMouse = null;
        private int dataId = 0;
        private MemoryMappedFile ftFile = null;
        private MemoryMappedViewAccessor ftMemory;
        private Mutex ftMutex;
        private UdpClient udpClient = null;

        internal void start(UISettings settings)
        {
            this.sensorType = settings.sensorType;
            // the fix is for TrackIR games only
            this.tirFix = settings.TIRFix && settings.sensorType == UIConsts.SENSOR_TRACKIR;
            this.lastMouse = null;
        }

        internal void update(float[] values)
        {
            if (paused)
            {
                // resuming starts from the head's position then
                lastMouse = null;
                return;
            }
            float[] output = { values[0], values[1], values[2], values[3] + yawOffset, values[4], values[5] };
            switch (sensorType)
            {
                case UIConsts.SENSOR_MOUSE:
                    moveMouse(output);
                    break;
                case UIConsts.SENSOR_FREETRACK_MOUSE:
                case UIConsts.SENSOR_TRACKIR_MOUSE:
                    moveMouse(output);
                    writeFreeTrack(output);
                    break;
                case UIConsts.SENSOR_FREETRACK:
                case UIConsts.SENSOR_TRACKIR:
                    writeFreeTrack(output);
                    break;
                case UIConsts.SENSOR_OPENTRACK_MOUSE:
                    moveMouse(output);
                    sendOpenTrack(output);
                    break;
                case UIConsts.SENSOR_OPENTRACK:
                    sendOpenTrack(output);
                    break;
            }
        }

        // moves the cursor by the change of yaw (right) and pitch (up)
        private void moveMouse(float[] output)
        {
            int[] mouse = { (int)Math.Round(output[3] * PIXELS_PER_DEGREE), (int)Math.Round(-output[4] * PIXELS_PER_DEGREE) };
            if (lastMouse != null)
            {
                Point position = Cursor.Position;
                Cursor.Position = new Point(position.X + mouse[0] - lastMouse[0], position.Y + mouse[1] - lastMouse[1]);
            }
            lastMouse = mouse;
        }

        private void writeFreeTrack(float[] output)
        {
            if (ftFile == null)
            {
                // kept open while the program runs, for the games that read it
                ftFile = MemoryMappedFile.CreateOrOpen("FT_SharedMem", FT_SIZE);
                ftMemory = ftFile.CreateViewAccessor();
                ftMutex = new Mutex(false, "FT_Mutex");
            }
            int flip = tirFix ? -1 : 1;
            float[] data = { flip * output[3] * (float)Math.PI / 180, output[4] * (float)Math.PI / 180, flip * output[5] * (float)Math.PI / 180,
                output[0], output[1], output[2] };
            ftMutex.WaitOne();
            ftMemory.Write(0, ++dataId);
            for (int i = 0; i < data.Length; i++)
            {
                ftMemory.Write(FT_DATA + 4 * i, data[i]);
                ftMemory.Write(FT_RAW + 4 * i, data[i]);
            }
            ftMutex.ReleaseMutex();
        }

        // six little-endian doubles: x, y, z, yaw, pitch, roll
        private void sendOpenTrack(float[] output)
        {
            if (udpClient == null)
            {
                udpClient = new UdpClient();
            }
            byte[] packet = new byte[48];
            for (int i = 0; i < 6; i++)
            {
                BitConverter.GetBytes((double)output[i]).CopyTo(packet, 8 * i);
            }
            udpClient.Send(packet, packet.Length, OPENTRACK_HOST, OPENTRACK_PORT);
        }
    }
}
