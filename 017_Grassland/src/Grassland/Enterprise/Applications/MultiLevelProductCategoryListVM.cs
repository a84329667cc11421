/*
 * Shows product categories as a tree and filters it in memory by the top bar's search text, with
 * delete, edit, new and confirm actions on a category. Assigning Items raises a change for
 * ItemCollectionView. The bound view then reads ItemCollectionView, which marks every node shown,
 * takes the default collection view of Items and applies the search filter. A query through
 * processQuery posts the same filter step to the captured context, so the search runs on the
 * loaded tree rather than through the returned query model. A RefreshEvent for ProductCategory
 * triggers refresh(false).
 */
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using System;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using Grassland.Applications;
using Grassland.Foundation.DTO;
using Grassland.Foundation.ViewModels;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Controls;
using Grassland.Infrastructure;
using Grassland.Declarative;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using System.Collections.Concurrent;
using Microsoft.Practices.Prism.Events;
using Grassland.Infrastructure.Event;
using ObsaLin.Common;
using Microsoft.Practices.Prism.ViewModel;
using GarbeZo.Common;
using System.Threading;
using Grassland.Enterprise.Domain.DTO;

namespace Grassland.Enterprise.Applications
{ 
    [AutoCommands]
    public class MultiLevelProductCategoryListVM : ListVM<ProductCategoryMultiLevelViewItem>
    {
        /// <summary>
        /// Captured on the constructing thread so that processQuery can post updateList back to it,
        /// and the collection view filter is replaced on that thread.
        /// </summary>
        private SynchronizationContext syncContext;

        public MultiLevelProductCategoryListVM(IEventAggregator eventService):
            base(null, typeof(ProductCategoryEditV), null)
        {
            eventService.GetEvent<RefreshEvent<ProductCategory>>().Subscribe(x=>
            {
                refresh(false);
            });
            ListTopBar.Filters.Add(new Tuple<string, string, Type>("Name", "Name", typeof(String)));
            syncContext = SynchronizationContext.Current;
        }

        protected override QueryModel processQuery(QueryModel model)
        {
            base.processQuery(model);
            // Posting instead of calling queues the filter change on the captured context, so it
            // runs after the current call has returned.
            syncContext.Post(new SendOrPostCallback(updateList), null);
            // An empty QueryModel is returned instead of the one passed to base, and the search is
            // applied by the view filter set in updateList.
            return new QueryModel();
        }

        private void updateList(object state)
        {
            if (itemCollectionView != null)
            {
                // The collection view calls this filter only for top-level items; filterTree sets
                // Show on nested children itself.
                itemCollectionView.Filter = x => filterTree(ListTopBar.SearchText, x as ProductCategoryMultiLevelViewItem);
            }
        }

        protected override void refresh(bool reset = false)
        {
            base.refresh(reset);
        }

        /// <summary>
        /// Returns whether the item stays visible and sets Show on it and its descendants. A
        /// case-insensitive name match shows the whole subtree; otherwise the item is shown only if
        /// some descendant matches. Example with search "bolt" and a root Hardware with children
        /// Bolts and Nails: Any stops at Bolts, so the ForEach runs filterTree again on every child
        /// to also set Show for Nails, which is hidden, and Hardware is shown.
        /// </summary>
        private bool filterTree(string search, ProductCategoryMultiLevelViewItem item)
        {
            if (String.IsNullOrEmpty(search))
            {
                setSelfAllChildren(item, true);
                return true;
            }
            else
            {
                if (search != null && item.Name.ToLowerInvariant().Contains(search.ToLowerInvariant()))
                {
                    setSelfAllChildren(item, true);
                    return true;
                }

                if (item.Children != null && item.Children.Any(x => filterTree(search, x)))
                {
                    item.Children.ToList().ForEach(x => filterTree(search, x));
                    item.Show = true;
                    return true;
                }
                setSelfAllChildren(item, false);
                return false;
            }
        }

        /// <summary>
        /// Recurses through Children so a whole branch is shown or hidden together.
        /// </summary>
        private void setSelfAllChildren(ProductCategoryMultiLevelViewItem item, bool show)
        {
            item.Show = show;
            item.Children.ToList().ForEach(x => {
                setSelfAllChildren(x, show);
            });
        }

        public override List<ProductCategoryMultiLevelViewItem> Items
        {
            get
            {
                return base.Items;
            }
            set
            {
                base.Items = value;
                // Raising ItemCollectionView makes bindings re-read its getter, which builds the
                // filter for the new list.
                this.RaisePropertyChanged(() => this.ItemCollectionView);
            }
        }

        private ICollectionView itemCollectionView;
        /// <summary>
        /// Every read has side effects: it sets Show to true on every node, replaces the filter
        /// with one that passes everything, then applies the current search through updateList.
        /// GetDefaultView is keyed on the list instance, so a new Items list gets a different view.
        /// </summary>
        public ICollectionView ItemCollectionView
        {
            get
            {
                if (Items != null)
                {
                    Items.ToList().ForEach(x => setSelfAllChildren(x, true));
                    itemCollectionView = CollectionViewSource.GetDefaultView(Items);
                    itemCollectionView.Filter = obj => {
                        return true;
                    };
                    updateList(null);
                }
                return itemCollectionView;
            }
        }

        private DelegateCommand<ProductCategoryMultiLevelViewItem> deleteItemCommand;

        public ICommand DeleteItemCommand
        {
            get
            {
                // Created on first use; CanDeleteItem disables it for a null item and for an item
                // whose Id is 0.
                return deleteItemCommand ?? (deleteItemCommand = new DelegateCommand<ProductCategoryMultiLevelViewItem>(DeleteItem, CanDeleteItem));
            }
        }

        protected void DeleteItem(ProductCategoryMultiLevelViewItem item)
        {
            try
            {
                // Exceptions go to the GrasslandPolicy handler; any the policy rethrows reach the
                // catch below and are shown as an error naming the item.
                ExceptionManager.Process(() =>
                {
                    InteractionService.Raise(new Confirmation {
                        Title = string.Format(Grassland.Applications.Properties.Resources.Msgbox_ConfirmDelete_Title, ItemName),
                        Content = $"Are you sure to remove {item.Name} and its Child Categories?",
                    }, cf =>
                    {
                        // Delete, success notice and refresh happen only when the user confirms;
                        // cancelling leaves the list as it is.
                        if ((cf as Confirmation).Confirmed)
                        {
                            Service.Delete(item);
                            InteractionService.Success(string.Format(Grassland.Applications.Properties.Resources.Ntfcn_Delete_Content, item.Name), string.Format(Grassland.Applications.Properties.Resources.Ntfcn_Delete_Title, ItemName));
                            refresh();
                        }
                    });
                }, "GrasslandPolicy");
            }
            catch
            {
                InteractionService.Error(String.Format(Grassland.Applications.Properties.Resources.Ntfcn_ErrorCreateUpdateDelete_Content, item.Name), Grassland.Applications.Properties.Resources.Ntfcn_ErrorCreateUpdateDelete_Title);
            }
        }

        protected bool CanDeleteItem(ProductCategoryMultiLevelViewItem item)
        {
            return item != null && item.Id != 0;
        }

        [AutoCommand]
        private void EditItem(ProductCategoryMultiLevelViewItem item)
        {
            var para = new UriQuery();
            para.Add("id", item.Id.ToString());
            // The edit view receives the category Id as the id query parameter.
            NavigationService.RequestNavigateAction(ItemEditView, para);
        }

        private bool canEditItem(ProductCategoryMultiLevelViewItem item)
        {
            return item != null;
        }

        private DelegateCommand<ProductCategoryMultiLevelViewItem> newItemCommand;

        public ICommand NewItemCommand
        {
            get
            {
                return newItemCommand ??
                       (newItemCommand = new DelegateCommand<ProductCategoryMultiLevelViewItem>(New));
            }
        }

        protected virtual void New(ProductCategoryMultiLevelViewItem item)
        {
            UriQuery para = new UriQuery();
            para.Add("new", "new");
            // A null item or an item with Id 0 opens the new view without a parent; otherwise its
            // Id is passed as parent.
            if (item != null && item.Id != 0)
            {
                para.Add("parent", item.Id.ToString());
            }
            NavigationService.RequestNavigateAction(ItemNewView, para);
        }

        [AutoCommand]
        private void confirmItem(ProductCategoryMultiLevelViewItem item)
        {
            // Hands the chosen category to ItemConfirmEvent subscribers, then clears the
            // navigation data.
            EventService.GetEvent<ItemConfirmEvent<ProductCategoryMultiLevelViewItem>>().Publish(item);
            NavigationService.ReleaseNavigateData();
        }
    }
}
