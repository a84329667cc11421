/*
 * Edits the receipt header and footer that are stored in the CRM configuration and shown as
 * multiline text fields. Both properties read and write straight through ConfigurationManager, so
 * each edit changes the configuration set as it is typed. Only Accept calls Save before closing
 * the action view, while Reject just closes it.
 */
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System.ComponentModel.DataAnnotations;
using Grassland.Infrastructure.Navigation;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Regions;
using ObsaLin.Common;
using Grassland.Enterprise.Domain;
using Grassland.Declarative;

namespace ObsaLin.Applications
{
    [AutoCommands]
    public class ReceiptSettingsVM : NotificationObject, INavigationAware
    {
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }
        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }
        [Dependency]
        public IServiceBase<CompanyProfile> CompanyProfile { get; set; }

        public string ViewName
        {
            get
            {
                return "Receipt Settings";
            }
        }

        [DataType(DataType.MultilineText)]
        public string Header
        {
            get
            {
                return ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Retail.Receipt.Header);
            }
            set
            {
                // The setter writes to the configuration before raising the change notification,
                // so a bound view that rereads Header gets the new value.
                ConfigurationManager.Set<CRMConfiguration>().Configure(x => x.Retail.Receipt.Header, value);
                base.RaisePropertyChanged(() => Header);
            }
        }
        [DataType(DataType.MultilineText)]
        public string Footer
        {
            get
            {
                return ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Retail.Receipt.Footer);
            }
            set
            {
                // Same write-then-notify order as Header, applied to the footer entry.
                ConfigurationManager.Set<CRMConfiguration>().Configure(x => x.Retail.Receipt.Footer, value);
                base.RaisePropertyChanged(() => Footer);
            }
        }

        [AutoCommand]
        protected virtual void Accept()
        {

            // Save runs before the view is removed, so the edited header and footer are stored
            // first.
            ConfigurationManager.Save();
            NavigationService.RemoveActionView(this);

        }
        [AutoCommand]
        protected virtual void Reject()
        {
            // Closes the view without calling Save.
            NavigationService.RemoveActionView(this);
        }

        /// <summary>
        /// Returning true lets navigation reuse this instance for any request.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {

        }
    }
}
