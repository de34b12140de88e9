/*
 * Runs one streaming session to a client. start either connects straight to a forced address or
 * sets up auto-detection, and AutoDetectConsumer then opens a configuration connection to the
 * address it received. ConfigConsumer reads the client's target size and key reference and replies
 * with the stream choices and a code from getKey. Then, under a lock on the manager, it hands that
 * same connection to the MJPEG image processor and opens a second TCP connection for sensor data.
 * stop tears everything down on a separate thread, after any locked configuration step has
 * finished. The settings and dataBridge objects are shared with every consumer and processor.
 */
using System;
using System.Threading;
using System.Text;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using tglib.network;
using tglib.processing;
using tglib.data;
/**
* 
* IMPORTANT! To avoid creating a bottleneck, ensure that each operation
* here, like sensor processing and bitmap scaling, is handled on a separate
* thread.
* *
*/
namespace tglib
{
    public class TGManager
    {
        internal DataBridge dataBridge; // Internal communication and cross-thread access (watch out!)

        /// <summary>
        /// Set by start and cleared by the first stop. stop acts only while it is true, and
        /// ConfigConsumer builds nothing once it is false.
        /// </summary>
        bool active;
        internal Settings settings { get; set; }
        SensorProcessor sensorProcessor;
        ImageProcessorMjpg imageProcessor;
        AutoDetectConnectionManager autoDetectManager;
        TCPConnectionManager mainConnection, sensorConnection;
        /// <summary>
        /// When not null, start skips auto-detection and connects to this address directly.
        /// </summary>
        String forcedIP = null;
        /// <summary>
        /// The caller's key with "tglib" appended. getKey hashes it with each client reference and
        /// also appends it after the digest.
        /// </summary>
        String key;
        /// <summary>
        /// Creates a new instance of the service
        /// </summary>
        /// <param name="key">Key used for encryption </param>
        public TGManager(String key = "default")
        {
            this.settings = new Settings();
            dataBridge = new DataBridge(this);

            this.key = key + "tglib";
        }

        //Mirrors the SHA key used at the client
        private String getKey(String reference)
        {
            // Hashes reference + "_" + key as UTF-8 with SHA-1 and returns the Base64 digest
            // followed by "_" and the key. For a key K and reference R the result is
            // Base64(SHA1("R_K")) + "_K". A SHA-1 digest is 20 bytes, so the Base64 part is always
            // 28 characters ending in one "=".
            String originalText = reference + "_" + key;
            String encryptedText = null;

            using (SHA1Managed sha1 = new SHA1Managed())
            {
                var hash = sha1.ComputeHash(Encoding.GetEncoding("utf-8").GetBytes(originalText));
                encryptedText = Convert.ToBase64String(hash) + "_" + key;
            }
            return encryptedText;
        }

        /// <summary>
        /// Parameters that don't need to change during a session
        /// </summary>
        /// <param name="quality">Jpeg encoder quality, between 1 and 8</param>
        /// <param name="motionBoost">Graphics quality is augmented when the head isn't moving</param>
        /// <param name="fake3dMode">Activates or deactivates fake3d filter or keeps it automatic</param>
        public void setStaticParams(String videoStream, int videoPort, String sensorStream, int sensorPort, int quality, bool motionBoost, int fake3dMode, String forcedIP)
        {
            // Only stored here. A quality of 0 is later replaced by 5 when the image processor is
            // built, and the two stream names decide during configuration which processors get
            // created.
            this.forcedIP = forcedIP;

            this.settings.videoPort = videoPort;
            this.settings.sensorPort = sensorPort;

            this.settings.fake3dMode = fake3dMode;
            this.settings.quality = quality;
            this.settings.videoStream = videoStream;
            this.settings.sensorStream = sensorStream;
            this.settings.motionBoost = motionBoost;
        }

        /// <summary>
        /// Parameters that can be changed dynamically in a session
        /// </summary>
        public void setDynamicParams(int[] sensorScale,int[] sensorOrder)
        {
            // The arrays are kept in settings for sensor processors built later and are pushed to
            // the current one at once. Each array needs at least three entries, because
            // setSensorParams reads indexes 0 to 2.
            this.settings.sensorScale = sensorScale;
            this.settings.sensorOrder = sensorOrder;
            if (this.sensorProcessor!=null)
            {
                sensorProcessor.setSensorParams(sensorScale, sensorOrder);
            }
        }

        /// <summary>
        /// Optional verbosity and log callbacks (see DataBridge for callback code data)
        /// </summary>
        /// <param name="statusCallback">Verbose infomation on connection and performance</param>
        /// <param name="infoCallback">General information on the ongoing session</param>
        /// <param name="speedCallback">FPS information for image and sensor transfer</param>
        public void setInfoCallbacks(bool verbose, DataBridge.StatusCallback statusCallback, DataBridge.InfoCallback infoCallback, DataBridge.SpeedCallback speedCallback)
        {
            this.dataBridge.setInfoCallbacks(verbose, statusCallback, infoCallback, speedCallback);
        }

        /// <summary>
        /// Optional data callbacks, providing a flexible input
        /// </summary>
        /// <param name="requestBitmapCallback">Which bitmap to capture for the current frame</param>
        public void setDataCallbacks(DataBridge.SensorCallback sensorCallback, DataBridge.RequestBitmapCallback requestBitmapCallback)
        {
            this.dataBridge.setDataCallbacks(sensorCallback, requestBitmapCallback);
        }

        /// <summary>
        /// Returns the width and height the client reported in its configuration. Before that
        /// arrives, it returns whatever Settings starts with.
        /// </summary>
        public int[] getMaxTargetSize()
        {
            return new int[]{settings.targetWidth, settings.targetHeight};
        }

        /// <summary>
        /// Initiates the desired connection types and protocol
        /// </summary>
        public bool start()
        {
            // Refuses to start when settings are missing or validate returns a message, and
            // reports the reason as an invalid argument.
            if (this.settings == null)
            {
                dataBridge.notifyInfoMsg(DataBridge.LEVEL_ERROR, DataBridge.CODE_INVALID_ARGUMENT, "Undefined settings");
                return false;
            }
            String settingsFault = this.settings.validate();
            if (settingsFault != null)
            {
                dataBridge.notifyInfoMsg(DataBridge.LEVEL_ERROR, DataBridge.CODE_INVALID_ARGUMENT, settingsFault);
                return false;
            }
            // With a forced address, the configuration connection goes at once to that address on
            // the video port. Otherwise an auto-detect manager is set up on the video port with no
            // address, and AutoDetectConsumer opens the configuration connection once a client's
            // address is received.
            if (this.forcedIP != null)//Only for debugging
            {
                settings.ipAddress = forcedIP;
                mainConnection = new TCPConnectionManager();
                mainConnection.setup(dataBridge, new ConfigConsumer(this), settings.ipAddress, settings.videoPort, "config");
                mainConnection.begin();
            }
            else
            {
                autoDetectManager = new AutoDetectConnectionManager();
                autoDetectManager.setup(dataBridge, new AutoDetectConsumer(this), null, settings.videoPort, "auto");
                autoDetectManager.begin();
            }
            // Success here means the connection process has begun, not that a client is connected.
            // STATUS_CONNECTED comes later from ConfigConsumer.
            active = true;
            dataBridge.notifyStatus(DataBridge.STATUS_STARTED);
            return true;
        }

        public void stop()
        {
            // The public stop passes -1 codes and a fixed message to the internal overload.
            stop(-1, -1, "User stopped server");
        }

        internal void stop(int code, int subCode, String details)
        {
            // Only the first call while active does anything, so repeated stops start one teardown
            // thread. Teardown runs off the caller's thread because the processors' end methods
            // sleep before aborting their workers.
            if (active)
            {
                active = false;
                (new Thread(new ThreadStart(stopThread))).Start();
            }
        }


        private void stopThread()
        {
            // a configuration in progress ends first, so this ends what it made
            lock (this)
            {
            }
            // Processors end before the connection managers. Each field is nulled, so a later
            // sendCmd or setDynamicParams finds no processor and does nothing to it.
            if (imageProcessor != null)
            {
                imageProcessor.end();
                imageProcessor = null;
            }
            if (sensorProcessor != null)
            {
                sensorProcessor.end();
                sensorProcessor = null;
            }

            if (autoDetectManager != null)
            {
                autoDetectManager.end();
                autoDetectManager = null;
            }

            if (mainConnection != null)
            {
                mainConnection.end();
                mainConnection = null;
            }

            if (sensorConnection != null)
            {
                sensorConnection.end();
                sensorConnection = null;
            }

            dataBridge.notifyStatus(DataBridge.STATUS_STOPPED);
        }

        /// <summary>
        /// Pass a command to the client client, see Settings for different codes.
        /// </summary>
        /// <param name="key">Command code (Settings.CMD_)</param>
        /// <param name="value">Positive numeric value or binary flag</param>
        public void sendCmd(int key, int value)
        {
            // The command code fills the top byte and the value fills the lower 24 bits, so the
            // value must be from 0 to 16,777,215 to leave the code intact. For example, key 3 and
            // value 10 give 0x0300000A.
            int cmd = (key << 24) + value;
            // Commands are dropped when no image processor exists: before configuration, after
            // stop, or when video streaming is disabled.
            if (imageProcessor != null)
            {
                imageProcessor.queueCmd(cmd);
            }

        }


        public float[] getSensorData()
        {
            return dataBridge.getLastSensorData();
        }

        /// <summary>
        /// Consumer for the auto-detection connection. It takes the client's address from that
        /// connection and opens the configuration connection to it on the video port.
        /// </summary>
        private class AutoDetectConsumer : ConnectionConsumer
        {
            TGManager mng;
            public AutoDetectConsumer(TGManager mng)
            {
                this.mng = mng;
            }

            public void connected(ConnectionManager connection)
            {
                try
                {
                    mng.dataBridge.notifyInfoMsg(DataBridge.LEVEL_INFO, DataBridge.CODE_SUCCESS, "Connected " + connection.name);
                    mng.settings.ipAddress = ((AutoDetectConnectionManager)connection).receivedIP().ToString();
                    mng.mainConnection = new TCPConnectionManager();
                    mng.mainConnection.setup(mng.dataBridge, new ConfigConsumer(mng), mng.settings.ipAddress, mng.settings.videoPort, "config");
                    mng.mainConnection.begin();
                }
                catch (Exception e)
                {
                    // A failure here leaves the session without a configuration connection, and it
                    // is only reported.
                    mng.dataBridge.notifyInfoMsg(DataBridge.LEVEL_CRITICAL, DataBridge.CODE_NOT_CONNECTED, "Failed to proceed after client was detected " + e);
                }
            }

            public void notConnected(String reason)
            {
            }
        }

        /// <summary>
        /// Runs on the configuration connection. When video is enabled, that same connection then
        /// carries frames and commands.
        /// </summary>
        private class ConfigConsumer : ConnectionConsumer
        {
            //Receives the client's configuration and responds with the final one
            TGManager mng;
            public ConfigConsumer(TGManager mng)
            {
                this.mng = mng;
            }

            public void connected(ConnectionManager connection)
            {
                try
                {
                    if (mng.autoDetectManager != null)
                    {
                        mng.autoDetectManager.end(); //Has to stop (inner timeout) before this one gets there
                        mng.autoDetectManager = null;
                    }

                    mng.dataBridge.notifyInfoMsg(DataBridge.LEVEL_INFO, DataBridge.CODE_SUCCESS, "Connected " + connection.name);
                    // Expects a JSON object such as {"width":1920,"height":1080,"ref":"R"}. A
                    // missing or non-numeric width or height throws, and the catch below reports
                    // the configuration as failed.
                    JObject prefs = JObject.Parse(Encoding.UTF8.GetString(connection.readBytes()));
                    mng.dataBridge.notifyInfoMsg(DataBridge.LEVEL_DEBUG, DataBridge.CODE_SUCCESS, "Received config, target resolution " + prefs.GetValue("width") + "x" + prefs.GetValue("height"));
                    mng.settings.targetWidth = prefs.GetValue("width").Value<int>();
                    mng.settings.targetHeight = prefs.GetValue("height").Value<int>();

                    //Construct new settings to respond to the client
                    JObject json = new JObject();
                    json.Add("version", "std");
                    // The reply is written before any processor is built, so the client learns the
                    // stream choices and sensor port first.
                    json.Add("code", mng.getKey((String)prefs.GetValue("ref")));
                    json.Add("videostream", mng.settings.videoStream);
                    json.Add("sensorstream", mng.settings.sensorStream);
                    json.Add("sensorport", mng.settings.sensorPort);
                    connection.write(Encoding.UTF8.GetBytes(json.ToString()));
                    mng.dataBridge.notifyInfoMsg(DataBridge.LEVEL_DEBUG, DataBridge.CODE_SUCCESS, "Streaming video " + mng.settings.videoStream + " and sensor " + mng.settings.sensorStream);
                    // stop waits for this, or this makes nothing once stop has begun
                    lock (mng)
                    {
                        if (!mng.active)
                        {
                            return;
                        }
                        // Video runs only for stream names other than VIDEO_NONE and
                        // VIDEO_LIMELIGHT, and it reuses this connection rather than opening a new
                        // one.
                        if (!(mng.settings.videoStream.Equals(SharedConsts.VIDEO_NONE) || mng.settings.videoStream.Equals(SharedConsts.VIDEO_LIMELIGHT)))
                        {
                            //VideoJpeg configured video output
                            mng.imageProcessor = new ImageProcessorMjpg(mng.dataBridge,mng.settings);
                            mng.imageProcessor.connected(connection);
                        }
                        else
                        {
                            mng.dataBridge.notifyInfoMsg(DataBridge.LEVEL_DEBUG, DataBridge.CODE_SUCCESS, "Video streaming disabled");
                        }
                        // Sensor data comes over a second TCP connection to the same client
                        // address on the sensor port, with the new SensorProcessor as its
                        // consumer. Scale and order come from the latest setDynamicParams values
                        // held in settings.
                        if (!mng.settings.sensorStream.Equals(SharedConsts.SENSOR_NONE))
                        {
                            //Tcp sensor streaming
                            mng.sensorConnection = new TCPConnectionManager();
                            mng.sensorProcessor = new SensorProcessor(mng.dataBridge);
                            mng.sensorProcessor.setSensorParams(mng.settings.sensorScale, mng.settings.sensorOrder);
                            mng.sensorConnection.setup(mng.dataBridge, mng.sensorProcessor, mng.settings.ipAddress, mng.settings.sensorPort, "sensor");
                            mng.sensorConnection.begin();
                        }
                        else
                        {
                            mng.dataBridge.notifyInfoMsg(DataBridge.LEVEL_DEBUG, DataBridge.CODE_SUCCESS, "Sensor streaming disabled");
                        }
                        // Reported even when both streams are disabled.
                        mng.dataBridge.notifyStatus(DataBridge.STATUS_CONNECTED);
                    }
                }
                catch (Exception e)
                {
                    // Any failure above, including malformed JSON, ends configuration with only
                    // this report. Anything already built stays until stop.
                    mng.dataBridge.notifyInfoMsg(DataBridge.LEVEL_CRITICAL, DataBridge.CODE_NOT_CONNECTED, "Failed configuration process " + e);
                }
            }

            public void notConnected(String reason)
            {
            }
        }
    }
}
