/*
 * Edit-screen logic for a Product. The constructor reads configuration flags once to decide which
 * sub-editors and form extensions exist. The base edit cycle then calls modelCreated or
 * modelRetrieved, onModelChanged, preSave, saving and postSave. The formExtensions list is the
 * shared state: these hooks hand the current Model to each extension. The category reaches the
 * model through confirm events in multi-level mode, or through the flat selector otherwise.
 * preSave validates and normalizes the product and can cancel the save before the base class runs.
 */
using Grassland.Foundation;
using GarbeZo.Common;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Grassland.Enterprise.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism;
using ObsaLin.Common;
using Grassland.Enterprise.Common;
using Grassland.Applications;
using Grassland.Enterprise.Applications.Properties;
using System.Windows.Controls;
using Grassland.Enterprise.Domain.DTO;

namespace Grassland.Enterprise.Applications
{
    public class ProductEditVM : GrasslandEditVM<Product>
    {
        /// <summary>
        /// Set once from configuration. When true, the parent category selector and the
        /// confirm-event subscriptions are used, and the flat ProductCategorySelection is not
        /// created even if categories are enabled.
        /// </summary>
        bool enableMultiLevel;

        public ProductEditVM(IUnityContainer container, IEventAggregator eventService, IConfigurationManager configurationManager, IGrasslandSecurityGuard secGuard, ExtensionRegistry eFR)
            : base()
        {
            formExtensions = new List<IFormExtension>();
            this.ProductOptionsEdit = new ProductOptionsEditVM();

            var crmConfig = configurationManager.Set<CRMConfiguration>();
            EnableProductCategory = crmConfig.Get(x => x.ProductCategory.Enable);
            enableMultiLevel = crmConfig.Get(x => x.ProductCategory.MultiLevelCategory);
            EnableProductBrand = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.Field.Brand);
            EnableBaseProduct = configurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.EnableBaseProduct);
            EnablePackage = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.EnablePackage);
            EnableCommission = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.Commission.Enable);
            EnableDuration = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.Field.Duration);
            EnableMinimumOrder = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.Detail.EnableMinimumQuantity);
            if (enableMultiLevel)
            {
                ParentProductCategorySelection = container.Resolve<ParentProductCategorySelectionVM>();
                // Both subscriptions exist only in this mode, which is also the only mode where
                // ParentProductCategorySelection is assigned. The two handlers therefore use it
                // without a null check.
                eventService.GetEvent<ItemConfirmEvent<ProductCategory>>().Subscribe(pCConfirmed);
                eventService.GetEvent<ItemConfirmEvent<ProductCategoryMultiLevelViewItem>>().Subscribe(mPCConfirmed);
            }
            else if (EnableProductCategory)
            {
                ProductCategorySelection = container.Resolve<ProductCategorySelectionVM>();
            }
            if (crmConfig.Get(x => x.Barcode.Enable))
            {
                BarcodeEdit = container.Resolve<BarcodeEditVM>();
            }
            if (crmConfig.Get(x => x.Inventory.Enable))
            {
                // The basic inventory editor needs both inventory enabled in CRM configuration and
                // the Basic inventory type. Otherwise BasicInventoryInput stays null and
                // onModelChanged skips it.
                if (configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Inventory.Type) == InventoryConfigurationType.Basic)
                {
                    BasicInventoryInput = container.Resolve<BasicInventoryInputVM>();
                }
            }
            if (crmConfig.Get(x => x.Inventory.BasicCosting))
            {
                // Costing input also requires the current user to pass the product cost rule. With
                // costing enabled but no permission, ProductCostingInput stays null.
                if (secGuard.Authorized(RuleSet<EnterpriseAuthorizationRules>.Rule(x => x.Product.Cost)))
                {
                    ProductCostingInput = container.Resolve<ProductCostingInputVM>();
                }
            }
            // The additions below depend on configuration, except ProductTypeVM, which is added
            // unconditionally.
            formExtensions = new List<IFormExtension>();
            if (configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Attachment.Enable))
            {
                formExtensions.Add(container.Resolve<AttachmentsVM>());
            }
            formExtensions.Add(container.Resolve<ProductTypeVM>());
            if (configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.EnableTaxCode))
            {
                formExtensions.Add(container.Resolve<ProductTaxCodeVM>());
            }
            if (configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.EnableProductPhoto))
            {
                formExtensions.Add(container.Resolve<ProductPhotosVM>());
            }
            if (configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.MultiCurrencyInPricing))
            {
                formExtensions.Add(container.Resolve<ProductMultiCurrencyVM>());
            }
            if (configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.CapitalizeItemCode))
            {
                ItemCodeCharacterCasing = CharacterCasing.Upper;
            }
            if (configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.CapitalizeName))
            {
                NameCharacterCasing = CharacterCasing.Upper;
            }
            if (EnableBaseProduct)
            {
                formExtensions.Add(container.Resolve<BaseProductFormVM>());
            }
            if (EnablePackage)
            {
                formExtensions.Add(container.Resolve<ProductPackageVM>());
            }
            if (EnableCommission)
            {
                formExtensions.Add(container.Resolve<ProductCommissionVM>());
            }
            // One ProductDetailVM serves both fields and is added once if either duration or
            // minimum order is enabled.
            if (EnableDuration || EnableMinimumOrder)
            {
                formExtensions.Add(container.Resolve<ProductDetailVM>());
            }
            // The list built above is passed to the extension registry with this view model's
            // runtime type. Whatever the registry returns becomes the extension list used by the
            // model hooks.
            formExtensions = eFR.RetrieveExtensions(GetType(), FormExtensions);
        }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public NoteVM Note { get; set; }

        [Dependency]
        public IServiceBase<ProductCategory> ProductCategories { get; set; }

        public ProductCategorySelectionVM ProductCategorySelection { get; set; }

        public bool EnableProductCategory { get; set; }

        public bool EnableProductBrand { get; set; }

        public bool EnableBaseProduct { get; set; }

        public bool EnablePackage { get; set; }

        public bool EnableCommission { get; set; }

        public bool EnableDuration { get; set; }

        public bool EnableMinimumOrder { get; set; }

        public ParentProductCategorySelectionVM ParentProductCategorySelection { get; set; }

        public BarcodeEditVM BarcodeEdit { get; set; }

        public BasicInventoryInputVM BasicInventoryInput { get; set; }

        public ProductCostingInputVM ProductCostingInput { get; set; }

        private void mPCConfirmed(ProductCategoryMultiLevelViewItem item)
        {
            // HandleEvent from the base class gates both confirm handlers. When it is false, the
            // event is dropped and the model keeps its current category.
            if (!HandleEvent)
            {
                return;
            }
            // The multi-level view item is turned into a ProductCategory holding only Id, Name and
            // parent id, which is what the selector is given here.
            this.ParentProductCategorySelection.SelectedProductCategory = new ProductCategory { Id = item.Id, Name = item.Name, ParentCategory_Id = item.ParentId };
            Model.ProductCategoryId = item.Id;
        }

        private void pCConfirmed(ProductCategory item)
        {
            if (!HandleEvent)
            {
                return;
            }
            this.ParentProductCategorySelection.SelectedProductCategory = item;
            Model.ProductCategoryId = item.Id;
        }

        List<IFormExtension> formExtensions;

        public List<IFormExtension> FormExtensions { get { return formExtensions; } }

        /// <summary>
        /// False for a null or empty extension list.
        /// </summary>
        public bool HasExtension
        {
            get
            {
                return formExtensions != null && formExtensions.Any();
            }
        }

        public CharacterCasing ItemCodeCharacterCasing { get; set; }

        public CharacterCasing NameCharacterCasing { get; set; }

        public ProductOptionsEditVM ProductOptionsEdit { get; set; }

        /// <summary>
        /// Fills a new product from the navigation query keys item, name, description, unit and
        /// unitValue, then applies configured defaults. The defaults run later and so win: with
        /// unit=box in the query and StandardUnit set to pcs, TypicalUnit ends as pcs.
        /// </summary>
        protected override void modelCreated(Microsoft.Practices.Prism.UriQuery query)
        {
            if (query["item"] != null)
            {
                this.Model.ItemCode = query["item"].ToString();
            }
            if (query["name"] != null)
            {
                this.Model.Name = query["name"].ToString();
            }
            if (query["description"] != null)
            {
                this.Model.Description = query["description"].ToString();
            }
            if (query["unit"] != null)
            {
                this.Model.TypicalUnit = query["unit"].ToString();
            }
            if (query["unitValue"] != null)
            {
                // Convert.ToDecimal parses the query value, and throws for text that is not a
                // number.
                this.Model.UnitCost = Convert.ToDecimal(query["unitValue"]);
            }
            if (ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.EnableTaxCode))
            {
                if (!string.IsNullOrEmpty(ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.DefaultTaxCode)))
                {
                    this.Model.TaxCode = ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.DefaultTaxCode);
                }
            }
            if (!string.IsNullOrEmpty(ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.StandardUnit)))
            {
                this.Model.TypicalUnit = ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.StandardUnit);
            }
            // A StandardProductType of 0 means no default. Any other value is cast to ProductType
            // and replaces the model's type.
            if (ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.StandardProductType) != 0)
            {
                this.Model.Type = (ProductType)ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.StandardProductType);
            }
            // Extensions receive the new model only after all query values and defaults are
            // applied.
            formExtensions.ForEach(x => { x.SetModel(Model); });
        }

        protected override void modelRetrieved(UriQuery query)
        {
            // The stored category is looked up only in multi-level mode, so the parent selector
            // shows it. A product without a category leaves the selector as it is.
            if (Model.ProductCategoryId.HasValue && ParentProductCategorySelection != null)
            {
                var pc = ProductCategories.GetItemById(Model.ProductCategoryId);
                ParentProductCategorySelection.SelectedProductCategory = pc;
            }
            formExtensions.ForEach(x => { x.SetModel(Model); });
        }

        protected override void onModelChanged(Product model)
        {
            // Each extension gets the new model, and those implementing IFormViewModelExtension
            // also receive this view model.
            formExtensions.ForEach(x =>
                {
                    x.SetModel(Model);
                    if (x is IFormViewModelExtension)
                    {
                        (x as IFormViewModelExtension).SetViewModel<ProductEditVM>(this);
                    }
                });
            // Optional sub-editors are null when their feature is off, hence these checks.
            if (BarcodeEdit != null)
            {
                BarcodeEdit.Model = model;
            }
            if (BasicInventoryInput != null)
            {
                BasicInventoryInput.Model = model;
            }
            if (ProductCostingInput != null)
            {
                ProductCostingInput.Model = model;
            }
            formExtensions.ForEach(x => { x.SetModel(Model); });
        }

        public override void OnNavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // Note interest is keyed by the model's type name and id. The flat category list is
            // refreshed on each navigation that has a model.
            if (navigationContext != null && Model != null)
            {
                Note.SetInterest(Model.GetType().Name, Model.Id);
                if (ProductCategorySelection != null)
                {
                    ProductCategorySelection.RefreshProductCategoryList();
                }
                ProductOptionsEdit.SetModel(this.Model);
            }
        }

        /// <summary>
        /// Returns false to cancel the save, with isNew set to false on each early exit. Validation
        /// runs before base.preSave, so a rejected product never reaches the base checks.
        /// </summary>
        protected override bool preSave(out bool isNew)
        {
            // Ids of 0 become null first. For example, a new product with Id 0 and BaseProductId 0
            // ends with BaseProductId null, so the next check does not reject it as its own base.
            if (Model.BaseProductId == 0 && Model.BaseProductId != null)
            {
                Model.BaseProductId = null;
            }
            if (Model.ProductCategoryId == 0 && Model.ProductCategoryId != null)
            {
                Model.ProductCategoryId = null;
            }
            if (Model.BaseProductId == Model.Id && Model.BaseProductId != null)
            {
                isNew = false;
                InteractionService.Error(string.Format("Base Product cannot same with product", Model.ItemCode), string.Format("Invalid Value"));
                return false;
            }
            // Looks up products by trimmed item code, with single quotes doubled for the query
            // text, so O'Neil is sent as O''Neil. A first match with a different Id means the code
            // is taken; a match with the same Id is this product itself.
            var exist_list = Service.GetCollection(string.Format("it.ItemCode == '{0}'", (Model.ItemCode ?? string.Empty).Trim().Replace("'", "''")));
            if (exist_list.Any() && exist_list.First().Id != Model.Id)
            {
                isNew = false;
                InteractionService.Error(string.Format(Resources.Ntfcn_Product_ItemExists, Model.ItemCode), string.Format(Resources.Ntfcn_Error, ItemName));
                return false;
            }
            // When categories are required, a product without ProductCategoryId is rejected with a
            // warning.
            if (ConfigurationManager.Set<CRMConfiguration>().Get(x => x.ProductCategory.Required))
            {
                isNew = false;
                if (!Model.ProductCategoryId.HasValue)
                {
                    InteractionService.Warning(string.Format("Please select category and try again."), string.Format("Category is Required"));
                    return false;
                }
            }
            // Rejects a price below cost, for example UnitCost 10 and UnitPrice 8. Equal values
            // pass.
            if(Model.UnitPrice<Model.UnitCost)
            {
                isNew = false;
                InteractionService.Warning(string.Format("Unit Cost cannot larger than Unit Price."), string.Format("Input Invalid"));
                return false;
            }
            // The duplicate check compares the trimmed code, which is what is saved here, so
            // "A1 " is checked and saved as "A1".
            if (Model.ItemCode != null)
            {
                Model.ItemCode = Model.ItemCode.Trim();
            }
            if (Model.Name != null)
            {
                Model.Name = Model.Name.Trim();
            }
            // Brand is trimmed only when the brand field is enabled.
            if (ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.Field.Brand))
            {
                if (Model.Brand != null)
                {
                    Model.Brand = Model.Brand.Trim();
                }
            }
            var res = base.preSave(out isNew);
            // Options are copied from the options editor after base.preSave, whatever result it
            // returned.
            Model.Options = ProductOptionsEdit.GetModel();
            return res;
        }

        protected override bool postSave(Task<Product> task, bool isNew)
        {
            var res = base.postSave(task, isNew);
            if (res)
            {
                // Notes and extension ModelSaved run after every successful save.
                Note.SaveNote(Model.Id);
                FormExtensions.ForEach(x => { x.ModelSaved(Model); });
            }
            return res;
        }

        protected override Product saving(Product model)
        {
            // Each extension is handed Model before base.saving processes the model passed in.
            formExtensions.ForEach(x => { x.SavingModel(Model); });
            return base.saving(model);
        }
    }
}
