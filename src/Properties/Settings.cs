namespace ZenvoRa.Properties
{
    /// <summary>
    /// User settings kept between starts. ComboBox3 is the index of the chosen language.
    /// </summary>
    internal sealed class Settings : System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("1")]
        public int ComboBox3
        {
            get { return (int)this["ComboBox3"]; }
            set { this["ComboBox3"] = value; }
        }
    }
}
