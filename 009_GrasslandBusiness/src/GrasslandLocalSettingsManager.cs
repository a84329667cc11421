/*
 * Exposes this machine's user settings through ILocalSettingsManager, each property reading from
 * or assigning to the settings object taken from Settings.Default, with Save and Reset passed
 * straight to that object.
 */
using System;
using Grassland.Foundation;
using ObsaLin.Properties;

namespace Grassland.Business
{
    /// <summary>
    /// The settings of this machine, kept as the application's user settings. A changed data
    /// folder takes effect on the next start: CurrentDataFolder is the folder read at construction.
    /// </summary>
    public class GrasslandLocalSettingsManager : ILocalSettingsManager
    {
        private readonly Settings settings = Settings.Default;
        private readonly string currentDataFolder;

        public GrasslandLocalSettingsManager()
        {
            // GrasslandConfigurationManager reads and writes local.configuration in this folder,
            // so that file's location changes only when this object is created again.
            this.currentDataFolder = settings.DataDirectoryPath;
        }

        public double WinLeft { get { return settings.WinLeft; } set { settings.WinLeft = value; } }
        public double WinTop { get { return settings.WinTop; } set { settings.WinTop = value; } }
        public double WinHeight { get { return settings.WinHeight; } set { settings.WinHeight = value; } }
        public double WinWidth { get { return settings.WinWidth; } set { settings.WinWidth = value; } }
        public int WinState { get { return settings.WinState; } set { settings.WinState = value; } }
        public bool KeepLogIn { get { return settings.KeepLogIn; } set { settings.KeepLogIn = value; } }
        public string User { get { return settings.User; } set { settings.User = value; } }
        public string Password { get { return settings.Password; } set { settings.Password = value; } }
        public string ServerAddress { get { return settings.ServerAddress; } set { settings.ServerAddress = value; } }
        /// <summary>
        /// Title and the flags that follow have getters only, so callers can read them but not
        /// change them through this interface.
        /// </summary>
        public string Title { get { return settings.Title; } }
        /// <summary>
        /// IsClient decides whether GrasslandConfigurationManager uses local.configuration at all.
        /// </summary>
        public bool IsClient { get { return settings.IsClient; } }
        public bool IsServer { get { return settings.IsServer; } }
        public bool IsHideWhenMinimized { get { return settings.IsHideWhenMinimized; } }
        public bool IsStandalone { get { return settings.IsStandalone; } }
        public bool IsSingleUser { get { return settings.IsSingleUser; } }
        public bool NoAuthentication { get { return settings.NoAuthentication; } }
        public bool ShowOnlineResource { get { return settings.ShowOnlineResource; } }
        public string DataDirectoryPath { get { return settings.DataDirectoryPath; } set { settings.DataDirectoryPath = value; } }
        public string Email { get { return settings.Email; } }
        public string CompanyName { get { return settings.CompanyName; } }
        public string ProductCode { get { return settings.ProductCode; } }
        public DateTime StartDate { get { return settings.StartDate; } set { settings.StartDate = value; } }
        public string CurrentDataFolder { get { return currentDataFolder; } }

        /// <summary>
        /// The setters never call this; persisting is left to the settings object's own Save.
        /// </summary>
        public void Save()
        {
            settings.Save();
        }

        public void Reset()
        {
            // currentDataFolder is not refreshed here and keeps the folder read at construction.
            settings.Reset();
        }
    }
}
