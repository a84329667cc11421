/*
 * Lets the user enter and store the server address. The constructor shows the address currently
 * held by the settings manager passed to it. Accept trims the input; if it passes the check, it
 * saves it, reports success and closes the view, and otherwise it reports an error with the
 * expected format. Reject closes the view without saving.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Unity;
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using Grassland.Foundation;

namespace Grassland.ServerSetup
{
    [AutoCommands]
    public class ServerConnectionVM
    {
        [Display(Name = "Server Address")]
        public string Server { get; set; }
        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }
        [Dependency]
        public ILocalSettingsManager LocalSettingsManager { get; set; }
        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        public ServerConnectionVM(ILocalSettingsManager localSettingsManager)
        {
            Server = localSettingsManager.ServerAddress;
        }

        [AutoCommand]
        void Accept()
        {
            Server = Server == null ? null : Server.Trim();
            Uri uri;
            var validated = Uri.TryCreate("net.tcp://" + Server, UriKind.Absolute, out uri) &&
                            uri.Scheme == Uri.UriSchemeNetTcp;
            // A null or blank entry is also accepted and saved as is, which clears the stored
            // address.
            if (validated || string.IsNullOrEmpty(Server))
            {
                LocalSettingsManager.ServerAddress = Server;
                LocalSettingsManager.Save();
                InteractionService.Success("Address is saved successfully.");
                NavigationService.RemoveActionView(typeof(ServerConnectionV));
            }
            else
            {
                InteractionService.Error(string.Format("{0} is invalid.", Server));
                InteractionService.Info("Server address should be in the format of [Server IP]:[Port]");
            }

        }

        [AutoCommand]
        void Reject()
        {
            NavigationService.RemoveActionView(this);
        }

        public string ViewName
        {
            get { return "Server Setup"; }
        }
    }
}
