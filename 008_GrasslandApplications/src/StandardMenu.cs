using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;

namespace Grassland.Applications
{
    /// <summary>
    /// One entry of a side menu: Name is its key (the display text without spaces when built by
    /// MenuItemVM), DisplayName its text; a blank DisplayName makes a separator. Selecting it runs
    /// Action, or ActionWithName with the entry's Name.
    /// </summary>
    public class StandardMenu
    {
        public StandardMenu()
        {
            this.ChildMenus = new List<StandardMenu>();
        }

        public StandardMenu(string Name, string DisplayName, bool Hide = false, Action<string> ActionWithName = null, Action Action = null)
            : this()
        {
            this.Name = Name;
            this.DisplayName = DisplayName;
            this.Hide = Hide;
            this.ActionWithName = ActionWithName;
            this.Action = Action;
        }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public bool Hide { get; set; }

        public Action Action { get; set; }

        public Action<string> ActionWithName { get; set; }

        public string ActionName
        {
            get { return this.Name; }
        }

        public List<StandardMenu> ChildMenus { get; set; }

        private ICollectionView childItemsView;
        /// <summary>
        /// The view over ChildMenus the menu tree shows; hidden entries are filtered out.
        /// </summary>
        public ICollectionView ChildItemsView
        {
            get
            {
                if (this.childItemsView == null)
                {
                    this.childItemsView = CollectionViewSource.GetDefaultView(this.ChildMenus);
                    this.childItemsView.Filter = item => !(item as StandardMenu).Hide;
                }
                return this.childItemsView;
            }
        }
    }
}
