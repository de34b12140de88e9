namespace tgui.data
{
    public class UIConsts
    {
        /// <summary>
        /// Where MainForm.message shows a text: the high and low notification labels, the stats
        /// label, the lens calibration window, or (DEBUG) the debug console and debug.log.
        /// </summary>
        public enum MSG_LEVEL
        {
            DEBUG, INFO_HIGH, INFO_LOW, INFO_STATS, CALIBRATION_ON, CALIBRATION_OFF
        }

        /// <summary>
        /// Sensor type combo box indexes
        /// </summary>
        public const int SENSOR_MOUSE = 0, SENSOR_FREETRACK = 1, SENSOR_FREETRACK_MOUSE = 2, SENSOR_TRACKIR = 3,
            SENSOR_TRACKIR_MOUSE = 4, SENSOR_OPENTRACK = 5, SENSOR_OPENTRACK_MOUSE = 6, SENSOR_NONE = 7;

        /// <summary>
        /// Capture mode combo box indexes
        /// </summary>
        public const int CAPTURE_PRIMARY = 0, CAPTURE_ALL = 1, CAPTURE_CURSOR_SCREEN = 2, CAPTURE_CURSOR_AREA = 3;
    }
}
