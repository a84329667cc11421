/*
 * Edits local settings, here the current branch, and closes itself as an action view on accept or
 * reject. Its services are set by Unity property injection after construction, so they cannot be
 * used inside a constructor. BranchId reads and writes the enterprise configuration directly
 * rather than keeping its own copy.
 */
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System.ComponentModel.DataAnnotations;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    public class LocalSettingsVM : NotificationObject
    {
        [Dependency]
        public ILocalSettingsManager LocalSettingsManager { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        [Display(Name = "Branch")]
        [UIHint("Selection", "Name", "Type", typeof(CompanyBranch), "Key", "Id", "Value", "Name", "Header", "Select Branch")]
        public int BranchId
        {
            get
            {
                return ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.Branch.CurrentBranchId);
            }

            // The value goes straight into the configuration, then change notification is raised
            // so the binding rereads it through the getter.
            set
            {
                ConfigurationManager.Set<EnterpriseConfiguration>().Configure(x => x.Branch.CurrentBranchId, value);
                RaisePropertyChanged(() => BranchId);
            }
        }

        public ICommand AcceptCommand
        {
            get
            {
                if (acceptCommand == null)
                    acceptCommand = new DelegateCommand(accept, canAccept);
                return acceptCommand;
            }
        }

        DelegateCommand acceptCommand;

        private void accept()
        {
            // Settings are saved before the view is removed; RejectCommand removes it without
            // calling Save.
            LocalSettingsManager.Save();
            NavigationService.RemoveActionView(this);
        }

        private bool canAccept()
        {
            return true;
        }

        public ICommand RejectCommand
        {
            get
            {
                if (rejectCommand == null)
                    rejectCommand = new DelegateCommand(reject, canReject);
                return rejectCommand;
            }
        }

        DelegateCommand rejectCommand;

        private void reject()
        {
            NavigationService.RemoveActionView(this);
        }

        private bool canReject()
        {
            return true;
        }

        public string ViewName
        {
            get
            {
                return "Local Settings";
            }
        }
    }
}
