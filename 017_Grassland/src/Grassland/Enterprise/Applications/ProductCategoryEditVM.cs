/*
 * Edits one product category on top of GrasslandEditVM, adding optional form extensions and, when
 * multi-level categories are enabled, a parent-category picker. Confirm events from the category
 * lists set both the picker's displayed path and Model.ParentCategory_Id. When a model is
 * retrieved or created, its parent is resolved through the service and pushed into the picker.
 * Saving lets the extensions write their fields, refuses a category set as its own parent, and
 * publishes a refresh for the multi-level list after a save that did not fault.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Grassland.Enterprise.Applications
{
    public class ProductCategoryEditVM : GrasslandEditVM<ProductCategory>
    {
        private List<IFormExtension> formExtensions;
        public ParentProductCategorySelectionVM ParentProductCategorySelection { get; set; }
        public ProductCategoryEditVM(IUnityContainer container, IConfigurationManager configurationManager, IEventAggregator eventService)
        {
            formExtensions = new List<IFormExtension>();
            // The picker and both confirm subscriptions exist only when MultiLevelCategory is on.
            // Otherwise ParentProductCategorySelection stays null, which modelRetrieved tests for.
            if (configurationManager.Set<CRMConfiguration>().Get<bool>(x => x.ProductCategory.MultiLevelCategory))
            {
                ParentProductCategorySelection = container.Resolve<ParentProductCategorySelectionVM>();
                eventService.GetEvent<ItemConfirmEvent<ProductCategory>>().Subscribe(pCConfirmed);
                eventService.GetEvent<ItemConfirmEvent<ProductCategoryMultiLevelViewItem>>().Subscribe(mPCConfirmed);
            }
            includes = new string[] { "ParentCategory" };
            // Each enabled retail option adds one extension. Every extension then gets SetModel on
            // each non-null model change and SavingModel before the base save.
            if (configurationManager.Set<CRMConfiguration>().Get(x => x.Retail.EnableCategoryColor))
                formExtensions.Add(container.Resolve<CategoryColorVM>());
            if (configurationManager.Set<CRMConfiguration>().Get(x => x.Retail.EnableOrderPoint))
                formExtensions.Add(container.Resolve<CustomizedOrderEditVM>());
        }
        protected override void onModelChanged(ProductCategory model)
        {
            base.onModelChanged(model);
            // A null model skips the extensions, so they keep whatever model they last received.
            if (model != null)
                formExtensions.ForEach(x => x.SetModel(model));
        }
        public List<IFormExtension> FormExtensions { get { return formExtensions; } }
        public bool HasExtension { get { return formExtensions != null && formExtensions.Any(); } }
        private void mPCConfirmed(ProductCategoryMultiLevelViewItem item)
        {
            // Both handlers ignore confirmations while HandleEvent is false, because any confirm
            // of these types published on the aggregator reaches this instance.
            if (!HandleEvent)
                return;
            // A multi-level item carries only Id and Name, so a stub category is built. Its
            // ParentCategory_Id is null, so the picker's path shows just this name, with no
            // ancestors.
            ParentProductCategorySelection.SelectedProductCategory = new ProductCategory { Id = item.Id, Name=item.Name };
            Model.ParentCategory_Id = item.Id;
        }
        private void pCConfirmed(ProductCategory item)
        {
            if (!HandleEvent)
                return;
            // A full ProductCategory lets the picker walk its ParentCategory_Id chain and build a
            // path such as "Root > Child > Item".
            ParentProductCategorySelection.SelectedProductCategory = item;
            Model.ParentCategory_Id = item.Id;
        }
        protected override void modelRetrieved(UriQuery query)
        {
            ProductCategory parentCategory;
            // The parent is fetched only when the loaded category has one and the picker exists,
            // so that the picker can show the parent's path.
            if( Model.ParentCategory_Id.HasValue && ParentProductCategorySelection != null)
            {
                parentCategory = this.Service.GetItemById(Model.ParentCategory_Id, null);
                ParentProductCategorySelection.SelectedProductCategory = parentCategory;
            }
        }

        protected override bool preSave(out bool isNew)
        {
            // Choosing a category as its own parent shows an error and skips the base save. isNew
            // is still assigned because it is an out parameter.
            if(Model.Id==Model.ParentCategory_Id &&
                Model.ParentCategory_Id.HasValue)
            {
                isNew = false;
                InteractionService.Error("Please do not select Own as Category.");
                return false;
            }
            return base.preSave(out isNew);
        }

        protected override void modelCreated(UriQuery query)
        {
            // When the navigation query has a parent key, the new category starts under that
            // parent: the picker shows its path and ParentCategory_Id is set.
            if (query["parent"] != null)
            {
                ProductCategory parentCategory = this.Service.GetItem(query["parent"].ToString(),null);
                ParentProductCategorySelection.SelectedProductCategory = parentCategory;
                Model.ParentCategory_Id = parentCategory.Id;
            }
        }

        protected override ProductCategory saving(ProductCategory model)
        {
            // Extensions copy their fields into the model before the base save runs.
            if (model != null)
                formExtensions.ForEach(x => x.SavingModel(model));
            return base.saving(model);
        }

        protected override bool postSave(System.Threading.Tasks.Task<ProductCategory> task, bool isNew)
        {
            var result = base.postSave(task, isNew);
            // The multi-level list is told to refresh only when the save task did not fault. The
            // result of the base call is returned either way.
            if(!task.IsFaulted)
            {
                EventService.GetEvent<RefreshEvent<ProductCategoryMultiLevelViewItem>>().Publish(null);
            }
            return result;
        }
    }

}
