using Grassland.Applications;
using ObsaLin.Seeds;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    /// <summary>
    /// A specialized Action that is used to configure dynamic menu (RibbonTabGroup) in the PaymentV View.
    /// </summary>
    public class PaymentTabVM : GrasslandMenuVM<Receipt>
    {
        DelegateCommand cancelCommand;
        /// <summary>
        /// Gets the CancelCommand Command.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return cancelCommand ?? (cancelCommand = new DelegateCommand(Cancel, CanCancel));
            }
        }

        /// <summary>
        /// For any status other than Paid this returns true, Cancelled included, so a receipt
        /// that is already cancelled can be cancelled again. For Paid the second test is also
        /// true, so the result is always true.
        /// </summary>
        bool CanCancel()
        {
            if (Model.Status != ReceiptStatus.Paid)
                return true;

            return (Model.Status != ReceiptStatus.Canceled);
        }

        /// <summary>
        /// The status is set before saving, so if SaveOperation returns false the model still reads
        /// Cancelled. Invoice listeners are told to refresh only after a successful save.
        /// </summary>
        void Cancel()
        {
            Model.Status = ReceiptStatus.Canceled;

            if (SaveOperation())
            {
                // A null payload is published on the invoice refresh event, so subscribers cannot
                // rely on it to say which invoice changed.
                EventService.GetEvent<RefreshEvent<Invoice>>().Publish(null);
            }
        }


        DelegateCommand printCommand;

        /// <summary>
        /// Gets the PrintCommand Command.
        /// </summary>
        public ICommand PrintCommand
        {
            get
            {
                return printCommand ?? (printCommand = new DelegateCommand(Print));
            }
        }


        /// <summary>
        /// Model is checked for null here, but Model.Document is read without a check.
        /// </summary>
        void Print()
        {
            if (Model != null)
            {
                InteractionDocument document = new InteractionDocument();
                document.Parameters.DocumentType = CRMDocumentType.Receipt.ToString();
                document.Parameters.Data.Id = Model.Id;
                document.Parameters.DocumentName = Model.Document.DocumentId;
                document.TemplateEnabled = true;
                InteractionService.Raise(document);
            }
        }


        DelegateCommand viewCommand;
        /// <summary>
        /// Gets the ViewCommand Command.
        /// </summary>
        public ICommand ViewCommand
        {
            get
            {
                return viewCommand ?? (viewCommand = new DelegateCommand(View, CanView));
            }
        }

        /// <summary>
        /// This navigates to PaymentV with the receipt id as the only query parameter.
        /// </summary>
        void View()
        {
            UriQuery query = new UriQuery();
            query.Add("id", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(PaymentV), query);
        }

        bool CanView()
        {
            return true;
        }

    }
}
