/*
 * Application settings that map window placement, remembered login, data location, title and
 * product code onto named configuration properties, most of them with defaults. The class extends
 * GrasslandConfigurationManager and satisfies Foundation.IConfigurationManager through explicit
 * members that only forward to the base class. Callers holding the interface therefore reach the
 * base storage and save behaviour, and the account tab's login state lands in KeepLogIn, User and
 * Password.
 */
using System.Configuration;
using Grassland.Domain;

namespace Grassland
{
    public class ApplicationConfigurationManager : GrasslandConfigurationManager, Foundation.IConfigurationManager
    {
        [ConfigurationProperty("WinLeft", DefaultValue = 100.0)]
        public double WinLeft { get; set; }
        [ConfigurationProperty("WinTop", DefaultValue = 100.0)]
        public double WinTop { get; set; }
        [ConfigurationProperty("WinHeight", DefaultValue = 640.0)]
        public double WinHeight { get; set; }
        [ConfigurationProperty("WinWidth", DefaultValue = 800.0)]
        public double WinWidth { get; set; }
        [ConfigurationProperty("WinState", DefaultValue = 0)]
        public int WinState { get; set; }
        [ConfigurationProperty("KeepLogIn", DefaultValue = false)]
        public bool KeepLogIn { get; set; }
        [ConfigurationProperty("User")]
        public string User { get; set; }
        [ConfigurationProperty("Password")]
        public string Password { get; set; }
        /// <summary>
        /// Stored under the key "Public", although the property is named Client.
        /// </summary>
        [ConfigurationProperty("Public")]
        public string Client { get; set; }
        [ConfigurationProperty("DataFile")]
        public string DataFile { get; set; }
        /// <summary>
        /// Declared with new, so it hides the base member of the same name; code typed as the base
        /// class still reaches the base member.
        /// </summary>
        [ConfigurationProperty("ServerAddress")]
        public new string ServerAddress { get; set; }
        /// <summary>
        /// Always false and has no configuration attribute, so no setting ever changes it.
        /// </summary>
        public bool ServerClient { get { return false; } }
        [ConfigurationProperty("Title", DefaultValue="Grassland")]
        public string Title { get; set; }
        [ConfigurationProperty("DataPreparationDone", DefaultValue = false)]
        public bool DataPreparationDone { get; set; }
        [ConfigurationProperty("ProductCode", DefaultValue = "CRMInvoice")]
        public string ProductCode { get; set; }

        #region IConfigurationManager Members
        /// <summary>
        /// These explicit members are reachable only through the interface and pass straight to the
        /// base implementation unchanged.
        /// </summary>
        void Foundation.IConfigurationManager.Save()
        {
            base.Save();
        }

        void Foundation.IConfigurationManager.Reset()
        {
            base.Reset();
        }

        T Foundation.IConfigurationManager.GetConfiguration<T>(string name)
        {
            return base.GetConfiguration<T>(name);
        }

        void Foundation.IConfigurationManager.Configure<T>(string name, T x)
        {
            base.Configure<T>(name, x);
        }

        object Foundation.IConfigurationManager.this[string name]
        {
            get { return base[name]; }
            set { base[name] = value; }
        }
        #endregion
    }
}
