/*
 * Edit view model for removing a stock entry. The entry is loaded with its Product, and accept
 * stays disabled until a remark is entered. Saving records a removal transaction and then deletes
 * the entry through the base service, instead of saving it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Grassland.Foundation;
using GarbeZo.Services;
using Grassland.Declarative;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Events;
using Grassland.Infrastructure.Event;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism.Regions;
using Grassland.Enterprise.Applications;
using GarbeZo.Common;
using ObsaLin.Common;
using Grassland.Enterprise.Common;
using Microsoft.Practices.Prism.Interactivity;
using Grassland.Infrastructure.Interaction;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Grassland.Infrastructure.Navigation;
using Grassland.Applications;
using Grassland.Enterprise.Common;
using Grassland.Domain;

namespace GarbeZo.Applications
{
    public class StockRemoveVM : GrasslandEditVM<Stock>
    {

        public StockRemoveVM()
        {
            // The base load is asked to include the Product with the entry.
            this.includes = new string[] { "Product" };
        }

        private string remark;

        [DataType(DataType.MultilineText)]
        public string Remark
        {
            get { return remark; }
            set { remark = value; RaisePropertyChanged(()=>Remark); }
        }


        [Dependency]
        public StockTransactionService StockTransactions { get; set; }

        protected override Stock saving(Stock model)
        {
            // The transaction is written before the delete, so the entry still exists when it is
            // recorded. Base saving is never called, so the entry is not updated first.
            StockTransactions.Remove(model, this.remark);

            this.Service.Delete (model);

            return model;
        }

        protected override bool CanAccept()
        {
            // A remark of only spaces still enables accept; only a null or empty remark keeps it
            // disabled.
            return !string.IsNullOrEmpty(this.remark);
        }

        public override string ViewName
        {
            get { return "Remove Stock"; }
        }


    }
}
