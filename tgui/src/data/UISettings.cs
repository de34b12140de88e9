using System;

namespace tgui.data
{
    /// <summary>
    /// The form's settings as getSettings reads them, handed to the service on start.
    /// </summary>
    public class UISettings
    {
        public int videoPort;
        public int sensorPort;
        public String forcedIP;
        public bool captureCursor;
        public bool motionBoost;
        public bool fastResample;
        public int fake3dMode;
        public int captureMode;
        public int borderFix;
        public int quality;
        public int maxFps;
        public int sensorType;
        public bool TIRFix;
        public int[] sensorScale;
        public int[] sensorOrder;
    }
}
