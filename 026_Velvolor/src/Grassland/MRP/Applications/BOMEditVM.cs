/*
 * Edit view model for one bill of materials. It loads each bill together with its lines' materials
 * and its product. It also listens for confirmed product picks on the shared event aggregator and
 * stores them in the bill. When a model arrives, it is handed to BOMLines and the product fields
 * are refreshed from it. Before saving, the lines are renumbered and serialized and the product
 * reference is dropped, and a bill without a ProductId fails validation.
 */
using System;
using System.Linq;
using Grassland.Foundation.DTO;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Grassland.Enterprise.Common;
using Grassland.Foundation;
using Grassland.Infrastructure.Event;
using ObsaLin.Common;
using Grassland.Applications;
using Grassland.Infrastructure;
using Grassland.Declarative;
using Grassland.Enterprise.Applications;

namespace Grassland.MRP.Applications
{
    [QuickPropertyChanged]
    public class BOMEditVM : GrasslandEditVM<BillOfMaterial>
    {
        [Dependency]
        public ProductSearchVM ProductSearch { get; set; }

        [Dependency]
        public BOMLinesVM BOMLines { get; set; }

        public BOMEditVM(IEventAggregator eventService) 
        {
            // Include paths requested with the model so that lines, their materials and the
            // product come back loaded.
            this.includes = new string[] { "BillOfMaterialLines.Material","Product" };

            eventService.GetEvent<ItemConfirmEvent<Product>>().Subscribe(productConfirmed);
        }

        private void productConfirmed(Product item)
        {
            // Product confirmations are ignored unless HandleEvent is set.
            if (!HandleEvent)
                return;

            this.SelectedProduct = item;

            this.Model.ProductId = item.Id;
        }

        [RaiseChanged]
        public Product SelectedProduct { get; set; }

        [RaiseChanged]
        public String ProductName { get; set; }

        protected override void onModelChanged(BillOfMaterial model)
        {
            BOMLines.Model = model;

            this.SelectedProduct = model.Product;

            // With no product, ProductName keeps whatever value it had before.
            if (SelectedProduct != null)
            {
                ProductName = SelectedProduct.ItemCode;
            }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }

        protected override bool preSave(out bool isNew)
        {
            foreach (var line in Model.BillOfMaterialLines)
            {
                // Each line's Order becomes its position in the collection; for example, three
                // lines get 0, 1 and 2.
                line.Order = Model.BillOfMaterialLines.ToList().IndexOf(line);
            }

            Model.BillOfMaterialLines.ToList().ForEach(x => x.Dynamic.Serialize());

            // The product navigation is cleared, so the base save sees only ProductId;
            // SelectedProduct stays set.
            Model.Product = null;
            return base.preSave(out isNew);
        }

        protected override bool validate()
        {
            // A missing ProductId fails validation before the base checks run.
            if (Model.ProductId == null)
                return false;

            return base.validate();
        }


        protected override DocumentViewData DocumentData
        {
            get
            {
                DocumentViewData documentData = new DocumentViewData();
                // This reads Model.Document, so it needs a document loaded on the model.
                documentData.DocumentType = Model.Document.DocumentTypeName;
                documentData.Data.Id = Model.Id;
                documentData.DocumentName = Model.Document.DocumentId;
                return documentData;
            }
        }


    }
}
