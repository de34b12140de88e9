using System.Configuration;

namespace tgui.Properties
{
    /// <summary>
    /// The user's settings, kept between runs.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        // the last config file loaded or saved
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string configFile
        {
            get { return (string)this["configFile"]; }
            set { this["configFile"] = value; }
        }
    }
}
