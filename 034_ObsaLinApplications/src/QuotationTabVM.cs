/*
 * Ribbon commands for the current quotation, built on GrasslandMenuVM<Quotation>. Each command is
 * created on first access and cached in its field, so every binding gets the same instance.
 * Invoice, Edit, View and Copy only navigate, passing the quotation id in a UriQuery; Cancel
 * changes the status and saves; Print raises a document interaction. Only Print checks Model for
 * null; the other handlers and CanEdit read it directly and expect a quotation to be loaded.
 */
using System.Windows.Input;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Regions;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Grassland.Foundation;
using Grassland.Enterprise.Domain;
using Grassland.Applications;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism;

namespace ObsaLin.Applications
{
    public class QuotationTabVM : GrasslandMenuVM<Quotation>
    {
        #region Command Setups

        public ICommand InvoiceCommand
        {
            get
            {
                return invoiceCommand ?? (invoiceCommand = new DelegateCommand(this.Invoice, this.CanInvoice));
            }
        }

        DelegateCommand invoiceCommand;

        void Invoice()
        {
            // InvoiceNewV is opened with "new" set and "quotationid" holding this quotation's Id.
            UriQuery query = new UriQuery();
            query.Add("new", "new");
            query.Add("quotationid", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(InvoiceNewV), query);
        }

        bool CanInvoice()
        {
            return true;
        }

        public ICommand CancelCommand
        {
            get
            {
                return cancelCommand ?? (cancelCommand = new DelegateCommand(this.Cancel, this.CanCancel));
            }
        }

        bool CanCancel()
        {
            return true;
        }

        void Cancel()
        {
            // Status is set before SaveOperation so the save stores the cancellation. From then on
            // CanEdit returns false.
            this.Model.Status = QuotationStatus.Canceled;
            this.SaveOperation();
        }

        DelegateCommand cancelCommand;

        public ICommand PrintCommand
        {
            get
            {
                // No CanExecute is given, so Print is always enabled and relies on its own Model
                // check.
                return printCommand ?? (printCommand = new DelegateCommand(this.Print));
            }
        }

        void Print()
        {
            if (Model != null)
            {
                // The interaction carries the Quotation document type, the record id and the
                // quotation's DocumentId, with templates enabled.
                var interaction = new InteractionDocument();
                interaction.Parameters.DocumentType = CRMDocumentType.Quotation.ToString();
                interaction.Parameters.Data.Id = Model.Id;
                interaction.Parameters.DocumentName = Model.Document.DocumentId;

                interaction.TemplateEnabled = true;
                this.InteractionService.Raise(interaction);
            }
        }

        DelegateCommand printCommand;
        
        public ICommand EditCommand
        {
            get
            {
                return editCommand ?? (editCommand = new DelegateCommand(this.Edit, this.CanEdit));
            }
        }

        void Edit()
        {
            UriQuery query = new UriQuery();
            query.Add("id", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(QuotationNewV), query);
        }

        bool CanEdit()
        {
            // Only a canceled quotation blocks editing. Invoicing, canceling, viewing and copying
            // always report true.
            return Model.Status != QuotationStatus.Canceled;
        }

        DelegateCommand editCommand;

        public ICommand ViewCommand
        {
            get
            {
                return viewCommand ?? (viewCommand = new DelegateCommand(this.View, this.CanView));
            }
        }

        void View()
        {
            UriQuery query = new UriQuery();
            query.Add("id", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(QuotationV), query);
        }

        bool CanView()
        {
            return true;
        }

        DelegateCommand viewCommand;
        
        public ICommand CopyCommand
        {
            get
            {
                return copyCommand ?? (copyCommand = new DelegateCommand(this.Copy, this.CanCopy));
            }
        }

        void Copy()
        {
            UriQuery query = new UriQuery();
            // Copy opens QuotationNewV, the same screen as Edit, and differs only by the added
            // "copy" parameter.
            query.Add("id", Model.Id.ToString());
            query.Add("copy", "copy");
            NavigationService.RequestNavigateAction(typeof(QuotationNewV), query);
        }

        bool CanCopy()
        {
            return true;
        }

        DelegateCommand copyCommand;

        #endregion
    }
}
