/*
 * Holds the main tab's ribbon groups and the action view models resolved for it. The constructor
 * builds the fixed groups, adds the online-resources group only when local settings allow it, and
 * puts the support group last. AddAction later resolves action types through the injected
 * container.
 */
using Grassland.Applications;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Grassland
{
    public class MainTabService
    {
        /// <summary>
        /// Set by property injection after the constructor runs, so it is null inside the
        /// constructor and AddAction works only once resolution has finished.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        public ObservableCollection<Object> RibbonGroups { get; set; }

        public List<ActionVM> Actions { get; set; }

        public MainTabService(Foundation.ILocalSettingsManager localSettingsManager)
        {
            this.Actions = new List<ActionVM>();

            RibbonGroups = new ObservableCollection<Object>()
            {
                new Tabs.LoginRG(),
                new Tabs.LogoutRG(),
                new Tabs.AccountRG(),
            };

            if (localSettingsManager.ShowOnlineResource)
            {
                RibbonGroups.Add(new Tabs.OnlineResourcesRG());
            }

            RibbonGroups.Add(new SupportRG());
        }

        /// <summary>
        /// Returns this so calls can be chained. A resolved object that is not an ActionVM is added
        /// as null.
        /// </summary>
        public MainTabService AddAction(Type actionVM)
        {
            this.Actions.Add(Container.Resolve(actionVM) as ActionVM);
            return this;
        }
    }
}
