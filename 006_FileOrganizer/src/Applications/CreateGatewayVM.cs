/*
 * Drives the form that creates a new gateway. Navigation to it carries a "files" parameter:
 * OnNavigatedTo stores that path, fills Name from its last segment and turns web access on by
 * default. Accept builds a FileOrganizerConfiguration from these values, submits it and reports
 * either success or the error message. Both Accept and Reject then return to the OpenModeV view.
 */
using System;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Declarative;
using System.IO;
using Ionic.Zip;
using Microsoft.Win32;
using AutoMapper;
using Microsoft.Practices.Unity;
using Grassland.Foundation;
using Grassland;
using Grassland.Applications;
using Microsoft.Practices.Prism.Regions;
using FileOrganizer.Domains;

namespace FileOrganizer.Applications
{
    [QuickPropertyChanged]
    [AutoCommands]
    public class CreateGatewayVM : NotificationObject, INavigationAware
    {
        /// <summary>
        /// The path from the navigation parameter; it becomes the new gateway's destination path.
        /// </summary>
        string files;

        [RaiseChanged]
        public string Name { get; set; }

        [RaiseChanged]
        public bool WebAccess { get; set; }

        [Dependency]
        public IServiceBase<FileOrganizerConfiguration> FileOrganizations { get; set; }

        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        [Dependency]
        public PortalShortcutNavigationManager PortalNavigation { get; set; }

        [AutoCommand]
        public void Reject()
        {
            var navigationContext = new UriQuery();

            this.PortalNavigation.RequestView(typeof(OpenModeV), navigationContext);
        }

        [AutoCommand]
        public void Accept()
        {
            var entity = new FileOrganizerConfiguration() { Name = this.Name, DestinationPath = files, WebAccess = WebAccess };

            try
            {
                this.FileOrganizations.Submit(entity);
                // The name in the message is the current Name, so it includes any edit made in the
                // form.
                this.InteractionService.Success($"New Gateway - {Name} created.");
            }
            catch (Exception ex)
            {
                this.InteractionService.Error(ex.Message);
            }

            // This navigation runs whether or not the submit failed, so the form is left in both
            // cases.
            var navigationContext = new UriQuery();

            this.PortalNavigation.RequestView(typeof(OpenModeV), navigationContext);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets the existing instance be reused for every navigation to this
            // view.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            files = navigationContext.Parameters["files"].ToString();
            // For C:\Docs\Reports the name becomes Reports; a path ending in a separator gives an
            // empty name.
            this.Name = Path.GetFileName(files);
            this.WebAccess = true;
        }
    }
}
