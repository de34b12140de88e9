/*
 * Constants that both ends of a connection must agree on: the protocol version byte that
 * baseHandshake sends first, the video and sensor stream type names that Settings.validate falls
 * back to, the fake3d mode values, and the custom command codes.
 */
namespace tglib.data
{
    /// <summary>
    /// The command codes 1 to 15 have the same values as DataBridge's CMD_ constants, and code 16
    /// exists only here. VIDEO_NONE and SENSOR_NONE share the text "none", so compare each only
    /// against its own setting.
    /// </summary>
    public class SharedConsts
    { 
        /// <summary>
        /// Version used for compatibility between versions
        /// </summary>
	    public const byte VERSION = 8;

        /// <summary>
        /// Sub-version (normal = null)
        /// </summary>
        public const string SUB_VERSION = null;

        /// <summary>
        /// Type of video transfer
        /// </summary>
        public const string VIDEO_NONE = "none", VIDEO_H264 = "h264", VIDEO_FRAMES = "frames", VIDEO_LIMELIGHT = "limelight";

        /// <summary>
        /// Type of sensor transfer
        /// </summary>
        public const string SENSOR_NONE = "none", SENSOR_NORMAL = "normal";
    
        /// <summary>
        /// Fake3D
        /// </summary>
        public const int FAKE3D_AUTO = 0, FAKE3D_ENABLED = 1, FAKE3D_DISABLED = 2;

        /// <summary>
        /// Consts to be used with custom commands received from clients
        /// </summary>
        public const int CMD_SCREEN_CENTER_X = 1, CMD_SCREEN_CENTER_Y = 2,
            CMD_LENS_CENTER_X = 3, CMD_LENS_CENTER_Y = 4,
            CMD_SCALE_X = 5, CMD_SCALE_Y = 6, CMD_SCALE_IN_X = 7, CMD_SCALE_IN_Y = 8,
            CMD_WARP_X = 9, CMD_WARP_Y = 10, CMD_WARP_Z = 11, CMD_WARP_W = 12,
            CMD_LENS_RESET = 13, CMD_SENSOR_RESET = 14, CMD_IMAGE_RESET_FAKE3D = 15, CMD_IMAGE_RESET_REAL3D = 16;
	}
}
