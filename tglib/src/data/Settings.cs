/*
 * Carries the connection and stream options. validate fills any null stream type or array with a
 * default (normal sensor stream, frame video, unit scale {1, 1, 1}, order {0, 1, 2}) and returns
 * null in every case. Numeric fields such as ports, quality and target size are not checked and
 * keep their zero default when unset.
 */
namespace tglib.data
{
    public class Settings
    {
        /// <summary>
        /// On by default, unlike the properties, which start at zero, false or null.
        /// </summary>
        public bool notifyStats = true;

        /// <summary>
        /// Checks for consistency and initialize missing variables (happens when the settings are not complete or incompatible)
        /// </summary>
        public string validate()
        {
            if (sensorStream == null)
                sensorStream = SharedConsts.SENSOR_NORMAL;

            if (videoStream == null)
                videoStream = SharedConsts.VIDEO_FRAMES;

            if (sensorScale == null)
                sensorScale = new int[] { 1, 1, 1 };

            if (sensorOrder == null)
                sensorOrder = new int[] { 0, 1, 2 };

            return null;
        }

        public int videoPort {get;set;}

        public int sensorPort {get;set;}

        public int[] sensorOrder { get; set; }

        public bool motionBoost { get; set; }

        public int fake3dMode { get; set; }

        public int quality { get; set; }

        public string ipAddress { get; set; }

        public int targetWidth { get; set; }

        public int targetHeight { get; set; }

        public string videoStream { get; set; }
        public string sensorStream { get; set; }

        public int[] sensorScale { get; set; }
    }
}
