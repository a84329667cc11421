/*
 * Edits a raw material Product and forwards each model lifecycle step to optional form extensions.
 * An extension list is filled once in the constructor and stays empty unless multi-currency
 * pricing is configured. Retrieval, creation and model changes hand the current Model to every
 * extension, and saving lets each one write into it first. After a save, the extensions are told
 * only when the base save reports success.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.MRP.Common;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Unity;
using System.Linq;
using System.Linq.Expressions;

namespace Grassland.MRP.Applications
{
    public class RawMaterialEditVM : GrasslandEditVM<Product>
    {
        List<IFormExtension> formExtensions;
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        public List<IFormExtension> FormExtensions
        {
            get { return formExtensions; }
        }

        public bool HasExtension
        {
            get { return formExtensions != null && formExtensions.Any(); }
        }

        /// <summary>
        /// Reads the configuration from the constructor parameter, because Unity fills [Dependency]
        /// properties such as ConfigurationManager only after construction.
        /// </summary>
        public RawMaterialEditVM(IUnityContainer container, IConfigurationManager configurationManager) : base()
        {
            this.formExtensions = new List<IFormExtension>();
            if (configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x=>x.Product.MultiCurrencyInPricing))
            {
                this.formExtensions.Add(container.Resolve<ProductMultiCurrencyVM>());
            }
        }

        protected override bool preSave(out bool isNew)
        {
            // Bitwise OR adds the Material and Physical flags and keeps every flag already set, so
            // re-saving an existing product does not change its other types.
            Model.Type |= ProductType.Material;
            Model.Type |= ProductType.Physical;
            return base.preSave(out isNew);
        }

        protected override bool postSave(Task<Product> task, bool isNew)
        {
            var result = base.postSave(task, isNew);
            if (result)
            {
                // Skipped when the base save returns false, so extensions never see a failed save
                // as saved.
                formExtensions.ForEach(x => x.ModelSaved(Model));
            }
            return result;
        }

        protected override Product saving(Product model)
        {
            // Extensions receive the view model's Model before the base saving step runs.
            formExtensions.ForEach(x => x.SavingModel(Model));
            return base.saving(model);
        }

        protected override void modelRetrieved(UriQuery query)
        {
            formExtensions.ForEach(x => x.SetModel(Model));
        }

        protected override void modelCreated(UriQuery query)
        {
            formExtensions.ForEach(x => x.SetModel(Model));
        }

        protected override void onModelChanged(Product model)
        {
            formExtensions.ForEach(x => x.SetModel(Model));
        }
    }
}
