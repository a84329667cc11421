/*
 * Drives an editable tree of product categories: it shows the base class's Items through a
 * filterable collection view and offers commands to create and delete categories. A RefreshEvent
 * for ProductCategory, published through the event aggregator by any view, reloads the list, and
 * so does a confirmed delete. Setting SearchText installs a filter that recursively sets each
 * node's Show flag, so matching nodes and their ancestors stay visible. The filter only reaches
 * the view once ItemCollectionView has been read, because the view is created lazily on first
 * access.
 */
using Grassland.Applications;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Unity;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

namespace Grassland.Enterprise.Applications
{
    public class MultiLevelProductCategoryVM : GrasslandCollectionVM<ProductCategoryMultiLevelViewItem>
    {
        public MultiLevelProductCategoryVM(IEventAggregator eventService) : base(eventService)
        {
            // Subscribing here lets the tree reload whenever category data changes elsewhere,
            // without a reference to the publishing view.
            eventService.GetEvent<RefreshEvent<ProductCategory>>().Subscribe(x => Refresh());
        }

        public override Type ItemNewView => typeof(ProductCategoryEditV);

        /// <summary>
        /// New and edit share one view; New tells them apart with the "new" query key.
        /// </summary>
        public override Type ItemEditView => typeof(ProductCategoryEditV);

        #region Delete
        ICommand deleteItemCommand;

        /// <summary>
        /// Created once on first read; CanDeleteItem enables it per command parameter.
        /// </summary>
        public ICommand DeleteItemCommand => deleteItemCommand ?? (deleteItemCommand =
            new DelegateCommand<ProductCategoryMultiLevelViewItem>(DeleteItem, CanDeleteItem));

        protected void DeleteItem(ProductCategoryMultiLevelViewItem item)
        {
            try
            {
                // Exceptions are handled by the "GrasslandPolicy" policy; any that propagate are
                // caught below and reported as an error notification naming the item.
                ExceptionManager.Process(() =>
                {
                    InteractionService.Raise(new Confirmation
                    {
                        Title = string.Format(Grassland.Applications.Properties.Resources.Msgbox_ConfirmDelete_Title, ItemName),
                        Content = $"Are you sure to remove {item.Name} and its Child Categories?"
                    }, cf =>
                    {
                        // Only a confirmed dialog deletes; the success notice and Refresh come
                        // after Controller.Delete, so they are skipped if the delete throws.
                        if ((cf as Confirmation).Confirmed)
                        {
                            Controller.Delete(item);
                            InteractionService.Success(string.Format(Grassland.Applications.Properties.Resources.Ntfcn_Delete_Content, item.Name), string.Format(Grassland.Applications.Properties.Resources.Ntfcn_Delete_Title, ItemName));
                            Refresh();
                        }
                    });
                }, "GrasslandPolicy");
            }
            catch
            {
                InteractionService.Error(string.Format(Grassland.Applications.Properties.Resources.Ntfcn_ErrorCreateUpdateDelete_Content, item.Name), Grassland.Applications.Properties.Resources.Ntfcn_ErrorCreateUpdateDelete_Title);
            }
        }

        protected bool CanDeleteItem(ProductCategoryMultiLevelViewItem item)
        {
            // A null selection or an item whose Id is still 0 keeps the command disabled.
            return item != null && item.Id != 0;
        }
        #endregion

        #region New

        ICommand newItemCommand;

        public ICommand NewItemCommand => newItemCommand ?? (newItemCommand =
            new DelegateCommand<ProductCategoryMultiLevelViewItem>(New, CanNew));

        protected virtual void New(ProductCategoryMultiLevelViewItem item)
        {
            // The query always holds new=new. For an item with Id 7 it also gets parent=7. An Id
            // of 0 adds no parent, so the category is created at the top level.
            UriQuery vs = new UriQuery();
            vs.Add("new", "new");
            if (item.Id != 0)
            {
                vs.Add("parent", item.Id.ToString());
            }
            NavigationService.RequestNavigateAction(ItemNewView, vs);
        }

        protected virtual bool CanNew(ProductCategoryMultiLevelViewItem item)
        {
            return item != null;
        }
        #endregion

        #region 搜索

        string searchText;

        public string SearchText
        {
            get
            {
                return searchText;
            }
            set
            {
                searchText = value;
                if (itemCollectionView != null)
                {
                    // The lambda reads the searchText field when it runs, not when it is created.
                    // The view evaluates it only for top-level Items, and filterTree recurses to
                    // set the Show flags of nested nodes.
                    itemCollectionView.Filter = x => filterTree(searchText, x as ProductCategoryMultiLevelViewItem);
                }
                RaisePropertyChanged(() => SearchText);
            }
        }

        /// <summary>
        /// Returns whether the node or any descendant matches, ignoring case. Example with the
        /// sample tree and search "1.2": Category 1 and Child Category 1 don't match, Child
        /// Category 1.1 is hidden, Child Category 1.2 matches, so both ancestors get Show = true
        /// and are kept. An empty search matches every name, because every string contains "".
        /// </summary>
        bool filterTree(string search, ProductCategoryMultiLevelViewItem item)
        {
            if (string.IsNullOrEmpty(search))
            {
                setSelfAllChildren(item, true);
            }
            if (item.Name.ToLowerInvariant().Contains(search.ToLowerInvariant()))
            {
                setSelfAllChildren(item, true);
                return true;
            }
            else
            {
                if (item.Children != null && item.Children.Any(x => filterTree(search, x)))
                {
                    // Any stops at the first matching child, so later siblings may not have been
                    // checked yet; this pass runs filterTree on every child so each of them gets a
                    // correct Show flag.
                    item.Children.ToList().ForEach(x => filterTree(search, x));
                    item.Show = true;
                    return true;
                }
            }
            // Neither this node nor any descendant matched, so the whole subtree is hidden.
            setSelfAllChildren(item, false);
            return false;
        }

        /// <summary>
        /// Applies one Show value to a node and, depth-first, to all of its descendants.
        /// </summary>
        void setSelfAllChildren(ProductCategoryMultiLevelViewItem item, bool show)
        {
            item.Show = show;
            // A null Children list marks a leaf, so there is nothing further to visit.
            item.Children?.ToList().ForEach(x => setSelfAllChildren(x, show));
        }

        #endregion

        #region ItemCollectionView

        /// <summary>
        /// Cached after first access; the search filter is attached to this same instance.
        /// </summary>
        ICollectionView itemCollectionView;

        public ICollectionView ItemCollectionView
        {
            get
            {
                if (itemCollectionView == null)
                {
                    // Every node is marked visible before the first filter, so the tree starts
                    // unfiltered.
                    Items.ToList().ForEach(x => setSelfAllChildren(x, true));
                    // The default view is shared by all bindings to Items, so they see the same
                    // filter.
                    itemCollectionView = CollectionViewSource.GetDefaultView(Items);
                    itemCollectionView.Filter = x => true;
                }
                return itemCollectionView;
            }
        }
        #endregion
    }
}
