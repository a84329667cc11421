/*
 * Holds a flat list of menu entries for a view model, built by chained SetMenu calls that each
 * append a StandardMenu and may fill in its children through a callback. ItemsView exposes that
 * list to binding with hidden entries filtered out. SelectMenuCommand runs the chosen entry's own
 * action, else its name action, else the overridable MenuNavigate hook. Menu extensions for the
 * concrete type are fetched once in the constructor, and the Prism navigation hooks do nothing
 * unless a subclass overrides them.
 */
using Grassland.Declarative;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Data;
using System.Windows.Input;

namespace Grassland.Applications
{
	public class MenuItemVM : NotificationObject, INavigationAware
	{
		private bool expandAll;

		[Dependency]
		public GrasslandNavigationService NavigationService { get; set; }

		public List<StandardMenu> Items { get; set; }

		public bool ExpandAll
		{
			get
			{
				return this.expandAll;
			}
			set
			{
				this.expandAll = value;
				this.RaisePropertyChanged(() => this.ExpandAll);
			}
		}

        private ICollectionView itemsView;
        public ICollectionView ItemsView
        {
			get
            {
				// The view is built lazily on first read and then kept, so replacing Items
				// afterwards does not refresh it. Entries whose Hide is set are filtered out.
				if ( this.itemsView == null && this.Items != null )
				{
                    this.itemsView = CollectionViewSource.GetDefaultView( this.Items );
                    if ( this.itemsView != null )
                    {
                        this.itemsView.Filter = item => !( item as StandardMenu ).Hide;
                    }
                }
                return this.itemsView;
            }
        }

        public List<IMenuExtension> Extensions { get; set; }

		public MenuItemVM()
		{
			this.Enabled = true;
			this.Items = new List<StandardMenu>();
			this.Extensions = new List<IMenuExtension>();
			// Extensions are looked up by the runtime type, so a subclass gets its own set. The
			// service locator must be configured before any instance is made.
			this.Extensions = ServiceLocator.Current.GetInstance<ExtensionRegistry>().RetrieveMenuExtensions( this.GetType(), this.Extensions );
		}

		public MenuItemVM SetMenuAction( string displayName, Action action, bool show = true, Func<StandardMenu, StandardMenu> children = null )
		{
			return this.SetMenu( displayName, action, null, show, children );
		}

		public MenuItemVM SetMenuSeparator()
		{
			return this.SetMenu( String.Empty, null, null, true );
		}

		public MenuItemVM SetMenuActionWithName( string displayName, Action<string> actionWithName, bool show = true, Func<StandardMenu, StandardMenu> children = null )
		{
			return this.SetMenu( displayName, null, actionWithName, show, children );
		}

		public MenuItemVM SetMenu( string displayName, Action action, Action<string> actionWithName = null, bool show = true, Func<StandardMenu, StandardMenu> children = null )
		{
			// The key is the display name without spaces, so "Save As" becomes "SaveAs". Returning
			// this lets calls chain.
			var name = displayName.Replace( " ", String.Empty );
			var menu = new StandardMenu( name, displayName, Hide: !show, ActionWithName: actionWithName, Action: action );
			this.Items.Add( menu );

			if ( children != null )
			{
				children.Invoke( menu );
			}
			return this;
		}


		private DelegateCommand<StandardMenu> selectMenuCommand;
		public ICommand SelectMenuCommand
		{
			get { return this.selectMenuCommand ?? ( this.selectMenuCommand = new DelegateCommand<StandardMenu>( this.selectMenu ) ); }
		}

		/// <summary>
		/// Null selections are ignored. A plain Action wins over a named one, and only an entry
		/// with neither falls through to MenuNavigate.
		/// </summary>
		private void selectMenu( StandardMenu menuItem )
		{
			if ( menuItem != null )
			{
				if ( menuItem.Action != null )
				{
					menuItem.Action.Invoke();
				}
				else if ( menuItem.ActionWithName != null )
				{
					menuItem.ActionWithName.Invoke( menuItem.ActionName );
				}
				else
				{
					this.MenuNavigate( menuItem.ActionName );
				}
			}
		}

		/// <summary>
		/// Runs an entry that carries only its key (the older side bars, XxxBarVM, switch on it).
		/// </summary>
		protected virtual void MenuNavigate( string menu )
		{
		}

		public bool Enabled { get; set; }

		/// <summary>
		/// Returning true makes Prism reuse this instance for any navigation request to its view.
		/// </summary>
		public virtual bool IsNavigationTarget( NavigationContext navigationContext )
		{
			return true;
		}

		public virtual void OnNavigatedFrom( NavigationContext navigationContext )
		{
		}

		public virtual void OnNavigatedTo( NavigationContext navigationContext )
		{
		}
	}
}
