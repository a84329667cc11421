/*
 * Local settings store covering window position, size and state, remembered login, server address,
 * data folder and start date. It also has read-only mode flags such as client, server, standalone,
 * single-user and no-authentication, and display values such as title and company. Save and Reset
 * act on the settings as a whole.
 */
namespace Grassland.Foundation
{
    using System;

    public interface ILocalSettingsManager
    {
        double WinLeft { get; set; }
        double WinTop { get; set; }
        double WinHeight { get; set; }
        double WinWidth { get; set; }
        int WinState { get; set; }
        bool KeepLogIn { get; set; }
        string User { get; set; }
        string Password { get; set; }
        string ServerAddress { get; set; }
        string Title { get; }
        bool IsClient { get; }
        bool IsServer { get; }
        bool IsHideWhenMinimized { get; }
        bool IsStandalone { get; }
        bool IsSingleUser { get; }
        bool NoAuthentication { get; }
        bool ShowOnlineResource { get; }
        string DataDirectoryPath { get; set; }
        string Email { get; }
        string CompanyName { get; }
        string ProductCode { get; }
        DateTime StartDate { get; set; }
        void Save();
        void Reset();
        string CurrentDataFolder { get; }
    }
}
