namespace GrasslandUpdater.Properties
{
    /// <summary>
    /// The updater's settings; UpdateServer is the update server used when deliver.dxl names no
    /// ServerAddress (App.config, applicationSettings).
    /// </summary>
    internal sealed class Settings : System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [System.Configuration.ApplicationScopedSetting]
        [System.Configuration.DefaultSettingValue("http://127.0.0.1")]
        public string UpdateServer
        {
            get { return (string)this["UpdateServer"]; }
        }
    }
}
