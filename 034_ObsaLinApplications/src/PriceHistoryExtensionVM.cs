/*
 * Line extension view model that ties one invoice line to PriceHistoryExtension, which it reaches
 * through Controller. SetModel stores the invoice and the line and, for invoices without a
 * QuotationId, applies auto price protection right away. Later changes to ProductId or Serials on
 * the line apply it again, and changes to UnitValue run the cost check.
 */
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Declarative;
using System.Windows;
using Grassland.Infrastructure.Navigation;
using Grassland.Applications;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Grassland.Enterprise.Applications;

namespace ObsaLin.Applications
{
    [QuickPropertyChanged]
    public class PriceHistoryExtensionVM : NotificationObject, ILineExtension
    {
        /// <summary>
        /// Both fields are set by SetModel through as casts, so each is null if a different type is
        /// passed in.
        /// </summary>
        public InvoiceLineVM invoiceLineVM;
        public Invoice invoiceModel;


        public virtual void OnPropertyChanged(string propertyName)
        {
            base.RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Set by PriceHistoryExtension when a protected price has been applied to the line.
        /// </summary>
        [RaiseChanged()]
        public bool HasPriceHistory { get; set; }

        public object Controller
        {
            get;
            set;
        }

        public void SetModel<TParent, TLine>(TParent model, TLine line)
        {
            invoiceLineVM = line as InvoiceLineVM;
            invoiceModel = model as Invoice;

          if (!invoiceModel.QuotationId.HasValue)
            (Controller as PriceHistoryExtension).AutoPriceProtect(this, invoiceModel, invoiceLineVM);

        }

        /// <summary>
        /// Never reports the line as invalid.
        /// </summary>
        public bool Validate()
        {
            return true;          
        }

        public void LinePropertyChanged(object line, string propertyName)
        {
            if (propertyName == "ProductId")
            {
                (Controller as PriceHistoryExtension).AutoPriceProtect(this, invoiceModel, invoiceLineVM);
            }
            else if (propertyName == "Serials")
            {
                (Controller as PriceHistoryExtension).AutoPriceProtect(this, invoiceModel, invoiceLineVM);
            }
            else if (propertyName == "UnitValue")
            {
                (Controller as PriceHistoryExtension).CheckPrice(invoiceLineVM);
            }
        }

        public void ModelPropertyChanged(string propertyName)
        {

        }
    }
}
