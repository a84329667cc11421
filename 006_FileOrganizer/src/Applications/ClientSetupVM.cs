/*
 * Holds the client's connection settings for a setup view. On accept it writes them back to the
 * shared configuration and to local settings, then closes the view. The constructor reads the
 * stored username, password and server key from the NorrilorConfiguration section and the current
 * address from local settings, so the view opens pre-filled. Accept decodes the server key into a
 * four-part address, appends the configured port and saves both stores; Reject closes the view
 * without saving. The constructor uses its parameters, while Accept and Reject use the injected
 * properties, so those must be filled before either command runs.
 */
using FileOrganizer.Common;
using FileOrganizer.Domains.DTO;
using Grassland;
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;
using Grassland.Infrastructure.Utility;
using Grassland.Host;
using Microsoft.AspNet.SignalR.Client;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using Microsoft.Win32;
using Microsoft.Owin.Extensions;
using Newtonsoft.Json;
using Microsoft.Owin;
using Microsoft.Owin.Cors;
using Owin;
using System;
using System.ComponentModel.DataAnnotations;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Application = System.Windows.Application;
using Microsoft.AspNet.SignalR;
using System.Linq.Expressions;
using System.Security.Cryptography;

namespace FileOrganizer.Applications
{
    [AutoCommands]
    public class ClientSetupVM : NotificationObject
    {
        public String ServerAddress { get; set; }

        public String AdvancedServerAddress { get; set; }

        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public ILocalSettingsManager LocalSettingsManager { get; set; }

        public String Username { get; set; }

        public String Password { get; set; }

        /// <summary>
        /// The managers come in as constructor arguments because Unity fills [Dependency]
        /// properties only after the constructor has run.
        /// </summary>
        public ClientSetupVM(IConfigurationManager configurationManager, ILocalSettingsManager localSettingsManager)
        {
            Username = configurationManager.Set<NorrilorConfiguration>().Get<String>(x => x.UserPreference.Username);
            Password = configurationManager.Set<NorrilorConfiguration>().Get<String>(x => x.UserPreference.Password);
            ServerAddress = configurationManager.Set<NorrilorConfiguration>().Get<String>(x => x.ServerKey);
            AdvancedServerAddress = localSettingsManager.ServerAddress;
        }

        [AutoCommand]
        public void Accept()
        {
            var urlShortener = new UrlShortener();
            var addressNodes = urlShortener.Decode(ServerAddress);
            var address = String.Format("{0}.{1}.{2}.{3}", addressNodes.Item1, addressNodes.Item2, addressNodes.Item3, addressNodes.Item4);
            var portNumber = ConfigurationManager.Set<NorrilorConfiguration>().Get<int>(x => x.PortNumber);
            // The raw key is stored next to the derived address so that the constructor can show
            // the same key next time.
            ConfigurationManager.Set<NorrilorConfiguration>().Configure(x => x.ServerKey, ServerAddress);
            ConfigurationManager.Set<NorrilorConfiguration>().Configure(x => x.ServerAddress, address + ":" + portNumber);
            ConfigurationManager.Set<NorrilorConfiguration>().Configure(x => x.UserPreference.Username, Username);
            ConfigurationManager.Set<NorrilorConfiguration>().Configure(x => x.UserPreference.Password, Password);
            LocalSettingsManager.ServerAddress = address + ":" + portNumber;
            // A non-empty advanced address overrides the decoded one in local settings only; the
            // configuration still keeps the address derived from the key.
            if (!String.IsNullOrEmpty(AdvancedServerAddress))
            {
                LocalSettingsManager.ServerAddress = AdvancedServerAddress;
            }
            // Both stores are persisted before the view is removed from navigation.
            LocalSettingsManager.Save();
            ConfigurationManager.Save();
            NavigationService.RemoveActionView(this);
        }

        [AutoCommand]
        public void Reject()
        {
            // Nothing is written here, so any edits to the properties are dropped along with the
            // view.
            NavigationService.RemoveActionView(this);
        }
    }
}
