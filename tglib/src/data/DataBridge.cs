/*
 * Sits between the library's internal managers and the host application. Internals push sensor
 * readings, messages, speed figures and status codes in through the notify methods, and each one
 * is cached in a field as well as passed to the matching host callback, so the getters can return
 * the latest value even when no callback is registered. Callbacks start as null and are set
 * through setInfoCallbacks and setDataCallbacks, and every notify method checks for null first. A
 * critical message also stops the owning TGManager.
 */
using System.Drawing;

namespace tglib.data
{
    /// <summary>
    /// Interface between the core application and its management logic
    /// </summary>
    public class DataBridge
    {
        /// <summary>
        /// Event codes delivered through the info callback 
        /// </summary>
        public const int CODE_SUCCESS = 0, CODE_GENERIC_ERROR = 1, CODE_INVALID_ARGUMENT = 2,
            CODE_NOT_CONNECTED = 3, CODE_SENSOR_ERROR = 4, CODE_COMPRESSION_ERROR = 5, CODE_TIMEOUT = 6,
            CODE_FRAME_DELIVERY_ERROR = 7, CODE_BAD_RATIO = 8;

        /// <summary>
        /// Status messages
        /// </summary>
        public const int STATUS_STOPPED = 0, STATUS_STARTED = 1, STATUS_CONNECTED = 2;

        /// <summary>
        /// Message levels
        /// </summary>
        public const int LEVEL_DEBUG = 0, LEVEL_INFO = 1, LEVEL_ERROR = 2, LEVEL_CRITICAL = 3;

        /// <summary>
        /// Custom command codes
        /// </summary>
        public const int CMD_SCREEN_CENTER_X = 1, CMD_SCREEN_CENTER_Y = 2,
            CMD_LENS_CENTER_X = 3, CMD_LENS_CENTER_Y = 4,
            CMD_SCALE_X = 5, CMD_SCALE_Y = 6, CMD_SCALE_IN_X = 7, CMD_SCALE_IN_Y = 8,
            CMD_WARP_X = 9, CMD_WARP_Y = 10, CMD_WARP_Z = 11, CMD_WARP_W = 12,
            CMD_RESET_LENS = 13, CMD_SENSOR_RESET = 14, CMD_IMAGE_RESET = 15;

        /// <summary>
        /// Access point for application
        /// </summary>
        TGManager mng;

        /// <summary>
        /// Callbacks for core application
        /// </summary>
        SensorCallback sensorCallback;
        InfoCallback infoCallback;
        SpeedCallback speedCallback;
        StatusCallback statusCallback;
        RequestBitmapCallback requestBitmapCallback;

        /// <summary>
        /// Memory values
        /// </summary>
        bool verbose = true;
        /// <summary>
        /// Reused for every reading: notifySensorData overwrites it in place and passes this same
        /// array to the callback and to getLastSensorData callers, so a reference held by the host
        /// changes on the next reading.
        /// </summary>
        float[] lastSensorDataValues = new float[6];
        /// <summary>
        /// Raw speed bytes centred on 127; only indices 3 to 5 feed getSensorSpeed.
        /// </summary>
        byte[] lastSensorSpeedValues = new byte[6];
        int[] lastInfoIntValues = new int[2];
        /// <summary>
        /// Index 0 is frames per second and index 1 is the sps figure; each keeps its last positive
        /// value.
        /// </summary>
        int[] lastStatsValues = new int[2];
        /// <summary>
        /// -1 means no status has been notified yet.
        /// </summary>
        int lastStatusValue = -1;

        /// <summary>
        /// Bridge between the core application and the managemente logic
        /// </summary>
        internal DataBridge(TGManager mng)
        {
            this.mng = mng;
        }

        /// <summary>
        /// Set up notification callbacks to the core application
        /// </summary>
        internal void setInfoCallbacks(bool verbose, StatusCallback statusCallback, InfoCallback infoCallback, SpeedCallback speedCallback)
        {
            // verbose defaults to true, so every level passes until this is called with false.
            this.verbose = verbose;
            this.statusCallback = statusCallback;
            this.infoCallback = infoCallback;
            this.speedCallback = speedCallback;
        }

        /// <summary>
        /// Set up callbacks to receive data and bitmaps from the core application
        /// </summary>
        internal void setDataCallbacks(SensorCallback sensorCallback, RequestBitmapCallback requestBitmapCallback)
        {
            this.sensorCallback = sensorCallback;
            this.requestBitmapCallback = requestBitmapCallback;
        }

        /// <summary>
        /// Notify core application that a bitmap was requested
        /// </summary>
        internal Bitmap notifyRequestBitmap()
        {
            // Returns null when no callback is registered, so callers must handle a missing
            // bitmap.
            if (requestBitmapCallback != null)
                return requestBitmapCallback();
            else
                return null;
        }

        /// <summary>
        /// Notify core application that sensor data was received
        /// </summary>
        internal void notifySensorData(float[] sensorValues, byte[] speedValues)
        {
            // Both arrays must hold at least six elements, or an IndexOutOfRangeException is
            // thrown before the cache is complete.
            lastSensorDataValues[0] = sensorValues[0];
            lastSensorDataValues[1] = sensorValues[1];
            lastSensorDataValues[2] = sensorValues[2];
            lastSensorDataValues[3] = sensorValues[3];
            lastSensorDataValues[4] = sensorValues[4];
            lastSensorDataValues[5] = sensorValues[5];

            lastSensorSpeedValues[0] = speedValues[0];
            lastSensorSpeedValues[1] = speedValues[1];
            lastSensorSpeedValues[2] = speedValues[2];
            lastSensorSpeedValues[3] = speedValues[3];
            lastSensorSpeedValues[4] = speedValues[4];
            lastSensorSpeedValues[5] = speedValues[5];

            // The callback gets the internal cache, not the caller's array.
            if (sensorCallback != null)
                sensorCallback(lastSensorDataValues);
        }

        /// <summary>
        /// Buckets motion into a level from 0 to 3, using the summed distance of the last three
        /// speed bytes from 127.
        /// </summary>
        internal int getSensorSpeed()
        {
            int ret = 0;

            int speed1 = System.Math.Abs(lastSensorSpeedValues[3] - 127);
            int speed2 = System.Math.Abs(lastSensorSpeedValues[4] - 127);
            int speed3 = System.Math.Abs(lastSensorSpeedValues[5] - 127);

            // The sum ranges from 0 to 384. Example: bytes 150, 100 and 127 give 23 + 27 + 0 = 50,
            // which is above 40 but not above 80, so the result is 1.
            int speed = speed1 + speed2 + speed3;

            if (speed > 160)
            {
                ret = 3;
            }
            else
            {
                if (speed > 80)
                {
                    ret = 2;
                }
                else
                {
                    if (speed > 40)
                    {
                        ret = 1;
                    }
                    else
                    {
                        ret = 0;
                    }
                }
            }

            return ret;
        }

        internal float[] getLastSensorData()
        {
            return lastSensorDataValues;
        }

        /// <summary>
        /// Notify core application of a message (only if error or verbose)
        /// </summary>
        internal void notifyInfoMsg(int level, int code, string msg)
        {
            // if not verbose and not error, don't notify
            if (!verbose && (level == LEVEL_DEBUG || level == LEVEL_INFO))
                return;

            // Filtered messages return above, before reaching the callback or the cache, so
            // getLastInfoMsg only reflects delivered messages. The level is passed as the
            // callback's first argument.
            if (infoCallback != null)
                infoCallback(level, code, msg);

            lastInfoIntValues[0] = level;
            lastInfoIntValues[1] = code;

            // Stop runs after the host has been told and before the caller continues; the
            // connection managers call notConnected only after this returns.
            if (level == LEVEL_CRITICAL)
            {
                mng.stop(level, code, msg);
            }
        }

        /// <summary>
        /// Returns the live array {level, code}, which later messages update in place.
        /// </summary>
        public int[] getLastInfoMsg()
        {
            return lastInfoIntValues;
        }

        /// <summary>
        /// Notify core application of speed statistics
        /// </summary>
        internal void notifySpeed(int fps, int sps)
        {
            // Zero or negative values keep the previous figure: notifySpeed(30, 0) after an sps of
            // 12 reports 30 and 12.
            if (fps > 0)
                lastStatsValues[0] = fps;
            if (sps > 0)
                lastStatsValues[1] = sps;

            if (speedCallback != null)
                speedCallback(lastStatsValues[0], lastStatsValues[1]);
        }

        public int[] getLastSpeed()
        {
            return lastStatsValues;
        }

        /// <summary>
        /// Notify core application about the current status (STATUS_*)
        /// </summary>
        internal void notifyStatus(int code)
        {
            // The host callback sees the new code before it is cached.
            if (statusCallback != null)
                statusCallback(code);

            lastStatusValue = code;
        }

        public int getLastStatus()
        {
            return lastStatusValue;
        }

        /// <summary>
        /// Callback to be implemented by the core application
        /// </summary>
        public delegate void SensorCallback(float[] sensorValues);

        /// <summary>
        /// Callback to be implemented by the core application
        /// </summary>
        public delegate void InfoCallback(int code, int subCode, string msg);

        /// <summary>
        /// Callback to be implemented by the core application
        /// </summary>
        public delegate void SpeedCallback(int fps, int sps);

        /// <summary>
        /// Callback to be implemented by the core application
        /// </summary>
        public delegate void StatusCallback(int status);

        /// <summary>
        /// Callback to be implemented by the core application
        /// </summary>
        public delegate Bitmap RequestBitmapCallback();
    }
}
