/*
 * Receives head-tracking packets on the sensor connection and passes them to the data bridge.
 * connected starts a listener thread that reads fixed 31-byte packets and takes three floats and
 * three gamepad bytes from each. It wraps the first angle into -180 to 180, scales each angle, and
 * places it in a six-float head buffer according to the configured order. setSensorParams can
 * change scale and order while the listener runs. end clears active, ends the connection and
 * aborts the worker.
 */
using System;
using System.Threading;
using tglib.network;
using tglib.data;
using System.Diagnostics;

/// <summary>
/// Reads sensor data, writes into a byte array, and provides it on demand
/// </summary>
namespace tglib.processing
{
    class SensorProcessor : ConnectionConsumer
    {

        bool active;
        Thread worker;
        
        DataBridge dataBridge;
        ConnectionManager connection;

        /// <summary>
        /// Slot for each angle: angle i goes to head buffer entry sensorIndexes[i] + 3, and any
        /// value of 3 or more drops that angle.
        /// </summary>
        private int[] sensorIndexes = { 0, 1, 2 };
        private float[] sensorScale = { 1, 1, 1 };

        Stopwatch watch = new Stopwatch();
        long timesSum = 0;
        int timesCount = 1;

        public SensorProcessor(DataBridge dataBridge)
        {
            this.dataBridge = dataBridge;
        }

        internal void setSensorParams(int[] sensorScale, int[] sensorOrder)
        {
            // Each scale value s becomes s/20 plus its sign. So 0 gives 0 and silences the axis, 1
            // gives 1.05, 20 gives 2, and -10 gives -1.5.
            sensorIndexes = sensorOrder;
            this.sensorScale = new float[] { sensorScale[0]/20f + Math.Sign(sensorScale[0]),
                sensorScale[1]/20f + Math.Sign(sensorScale[1]), sensorScale[2]/20f + Math.Sign(sensorScale[2]) };
        }

        public void connected(ConnectionManager connection)
        {
            dataBridge.notifyInfoMsg(DataBridge.LEVEL_INFO, DataBridge.CODE_SUCCESS, "Connection established (sensor)");
            this.connection = connection;
            active = true;
            worker = new Thread(new ThreadStart(listener));
            worker.Start();
        }

        public void notConnected(String reason)
        {
        }

        /// <summary>
        /// Ends the connection before the worker's 100 ms wait and abort.
        /// </summary>
        public void end()
        {
            if (active)
            {
                active = false;
                dataBridge.notifyInfoMsg(DataBridge.LEVEL_DEBUG, DataBridge.CODE_SUCCESS, "Stopping headtracking");
                if (connection != null)
                {
                    connection.end();
                }
                if ((worker != null) && worker.IsAlive)
                {
                    Thread.Sleep(100);
                    worker.Abort();
                    worker = null;
                }
                dataBridge.notifyInfoMsg(DataBridge.LEVEL_DEBUG, DataBridge.CODE_SUCCESS, "Headtracking stopped");
            }
        }

        private void listener()
        {
            // Buffers are allocated once and refilled for each packet. Head entries 0 to 2 and
            // gamepad entries 0 to 2 are never written here, so they stay 0.
            byte[] sensorbuffer = new byte[31];
            byte[] gamepadbuffer = new byte[6];
            float[] headDataBuffer = new float[6];
            float[] eulers = new float[3];

            
            while (active)
            {
                try
                {
                    //Frame time counter for stats
                    timesSum += watch.ElapsedMilliseconds;
                    // The rate uses the same formula as the video sender, timed between loop
                    // starts, and is passed as the second argument.
                    if (timesCount++ > 100)
                    {
                        dataBridge.notifySpeed(-1, (int)(1000 / (timesSum / timesCount + 1)));
                        timesSum = 0;
                        timesCount = 1;
                    }
                    watch.Reset();
                    watch.Start();

                    // A read shorter than 31 bytes, one starting with END_BYTE, or any first byte
                    // other than 33 ends the listener.
                    int count = connection.read(sensorbuffer);

                    if (sensorbuffer[0] == Consts.END_BYTE || count < sensorbuffer.Length)
                    {
                        dataBridge.notifyInfoMsg(DataBridge.LEVEL_CRITICAL, DataBridge.CODE_SUCCESS, "Client stopped requesting data");
                        break;
                    }
                    if (sensorbuffer[0] != 33)
                    {
                        dataBridge.notifyInfoMsg(DataBridge.LEVEL_CRITICAL, DataBridge.CODE_SUCCESS, "Wrong sensor data");
                        break;
                    }

                    // The three floats at offsets 13, 17 and 21 are read in host byte order with
                    // no reversal.
                    eulers[0] = BitConverter.ToSingle(sensorbuffer, 13);
                    eulers[1] = BitConverter.ToSingle(sensorbuffer, 17);
                    eulers[2] = BitConverter.ToSingle(sensorbuffer, 21);

                    gamepadbuffer[3] = sensorbuffer[28];
                    gamepadbuffer[4] = sensorbuffer[29];
                    gamepadbuffer[5] = sensorbuffer[30];

                    //Wrap yaw into the -180..180 range
                    if (eulers[0] > 180)
                    {
                        // A single correction, so 200 becomes -160 and -190 becomes 170.
                        eulers[0] -= 360;
                    }
                    else if (eulers[0] < -180)
                    {
                        eulers[0] += 360;
                    }

                    //Map eulers to sensor dimensions based on user settings
                    eulers[0] *= sensorScale[0];
                    eulers[1] *= sensorScale[1];
                    eulers[2] *= sensorScale[2];

                    // With order {2, 0, 1}, the first angle lands in entry 5, the second in entry
                    // 3 and the third in entry 4. A negative entry throws, and the catch below
                    // reports it while the loop keeps running.
                    if (sensorIndexes[0] < 3)
                    {
                        headDataBuffer[sensorIndexes[0] + 3] = eulers[0];
                    }
                    if (sensorIndexes[1] < 3)
                    {
                        headDataBuffer[sensorIndexes[1] + 3] = eulers[1];
                    }
                    if (sensorIndexes[2] < 3)
                    {
                        headDataBuffer[sensorIndexes[2] + 3] = eulers[2];
                    }

                    dataBridge.notifySensorData(headDataBuffer, gamepadbuffer);
                }
                catch (ThreadAbortException)
                {
                    // The runtime re-raises the abort at the end of this catch, so the loop still
                    // ends.
                    dataBridge.notifyInfoMsg(DataBridge.LEVEL_DEBUG, DataBridge.CODE_SUCCESS, "Aborting sensor processor");
                }
                catch (Exception ex)
                {
                    // Other errors skip the packet and the loop continues. They are reported only
                    // while active.
                    if (active)
                    {
                        dataBridge.notifyInfoMsg(DataBridge.LEVEL_CRITICAL, DataBridge.CODE_SENSOR_ERROR, ex.ToString());
                    }
                }
            }
        }
    }
}
