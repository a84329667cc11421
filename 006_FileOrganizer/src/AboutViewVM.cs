/*
 * View model for the about panel's auto-update switch: it reads the stored value once when
 * constructed and, when the toggle command runs, writes the current AutoUpdate value back and
 * saves the configuration.
 */
using FileOrganizer.Common;
using Grassland.Declarative;
using Grassland.Foundation;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;

namespace FileOrganizer
{
    [QuickPropertyChanged]
    [AutoCommands]
    public class AboutViewVM : NotificationObject
    {
        [RaiseChanged]
        public bool AutoUpdate { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        public AboutViewVM(IConfigurationManager configurationManager)
        {
            // The constructor argument is used because the injected ConfigurationManager property
            // is only set after construction.
            this.AutoUpdate = configurationManager.Set<NorrilorConfiguration>().Get(x => x.AutoUpdate);
        }

        [AutoCommand]
        void toggleAutoUpdate()
        {
            ConfigurationManager.Set<NorrilorConfiguration>().Configure(x => x.AutoUpdate, AutoUpdate);
            // Save follows Configure, so the change is persisted as well as set.
            ConfigurationManager.Save();            
        }
    }
}
