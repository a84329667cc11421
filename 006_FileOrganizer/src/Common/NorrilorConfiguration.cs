using Grassland.Declarative;
using System;

namespace FileOrganizer.Common
{
    /// <summary>
    /// Norrilor's settings, read and written through IConfigurationManager.Set&lt;NorrilorConfiguration&gt;().
    /// </summary>
    [GrasslandConfigurations]
    public class NorrilorConfiguration
    {
        /// <summary>
        /// Port of the web portal and of the hub peers connect to (NorrilorConnection uses 11990).
        /// </summary>
        [DefaultConfiguration("11990")]
        public int PortNumber { get; set; }
        public bool AutoUpdate { get; set; }
        public string MasterAccessKey { get; set; }
        public bool EnableMenu { get; set; }
        [LocalConfiguration]
        public string ServerKey { get; set; }
        [LocalConfiguration]
        public string ServerAddress { get; set; }
        public CloudAssistConfiguration CloudAssist { get; set; }
        public UserPreferenceConfiguration UserPreference { get; set; }
        public NotificationConfiguration Notification { get; set; }
    }

    public class CloudAssistConfiguration
    {
        public bool Enable { get; set; }
        public Guid Guid { get; set; }
    }

    /// <summary>
    /// The login this client uses on its server.
    /// </summary>
    public class UserPreferenceConfiguration
    {
        [LocalConfiguration]
        public string Username { get; set; }
        [LocalConfiguration]
        public string Password { get; set; }
    }

    public class NotificationConfiguration
    {
        public EmailConfiguration Email { get; set; }
    }

    public class EmailConfiguration
    {
        public string SMTPServer { get; set; }
        public string SendFrom { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
