/*
 * Backs the credit note ribbon tab with print, edit, view, cancel and approve commands that act on
 * the credit note held in Model. Print raises a document interaction, and edit and view navigate
 * to other screens with the note's id. Cancel and approve change the status, save, and on success
 * publish a refresh for the linked invoice. The status rules form a flow: a Draft can be approved
 * or cancelled, an Approved note can still be cancelled, and Cancelled or Closed notes cannot be
 * edited.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Unity;
using System.Windows.Input;
using Grassland.Domain;
 

namespace ObsaLin.Applications
{
    public class CreditNoteTabVM : GrasslandMenuVM<CreditNote>
    {
        public CreditNoteTabVM()
        {
            // includes is a base-class field; its one entry names Invoice, the relation that
            // Cancel and Approve read through Model.Invoice.
            includes = new string[] { "Invoice" };
        }

        /// <summary>
        /// Print command
        /// </summary>
        DelegateCommand printCommand;
        public ICommand PrintCommand
        {
            get
            {
                // The command is created on the first read and kept, so every binding to
                // PrintCommand gets the same instance; the other command properties follow the
                // same pattern.
                if (printCommand == null)
                {
                    printCommand = new DelegateCommand(Print, CanPrint);
                }

                return printCommand;
            }
        }

        private void Print()
        {
            // With no note selected, Print does nothing. The document type is the enum member's
            // name, Data.Id carries the note's Id, and the display name comes from the note's
            // Document.
            if (this.Model != null)
            {
                var interact = new InteractionDocument();
                interact.Parameters.DocumentType = CRMDocumentType.CreditNote.ToString();
                interact.Parameters.Data.Id = this.Model.Id;
                interact.Parameters.DocumentName = this.Model.Document.DocumentId;
                interact.TemplateEnabled = true;
                this.InteractionService.Raise(interact);
            }
        }

        private bool CanPrint()
        {
            return true;
        }

        /// <summary>
        /// Edit command
        /// </summary>
        DelegateCommand editCommand;
        public ICommand EditCommand
        {
            get
            {
                if (editCommand == null)
                {
                    editCommand = new DelegateCommand(Edit, CanEdit);
                }

                return editCommand;
            }
        }

        private void Edit()
        {
            var parameters = new UriQuery();
            // The id travels as a string query parameter under the key id, so the target screen
            // gets the note's Id as text.
            parameters.Add("id", this.Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(CreditNoteNewV), parameters);
        }

        /// <summary>
        /// Closed and Cancelled notes cannot be edited. This reads Model without a null check, so it
        /// needs a selected note.
        /// </summary>
        private bool CanEdit()
        {
            return Model.Status != CreditNoteStatus.Cancelled && Model.Status != CreditNoteStatus.Closed;
        }

        /// <summary>
        /// View command
        /// </summary>
        DelegateCommand viewCommand;
        public ICommand ViewCommand
        {
            get
            {
                if (viewCommand == null)
                {
                    viewCommand = new DelegateCommand(View, CanView);
                }

                return viewCommand;
            }
        }

        private void View()
        {
            var parameters = new UriQuery();
            parameters.Add("id", this.Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(CreditNoteV), parameters);
        }

        private bool CanView()
        {
            return true;
        }



        /// <summary>
        /// Cancel command
        /// </summary>
        DelegateCommand cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new DelegateCommand(Cancel, CanCancel);
                }

                return cancelCommand;
            }
        }

        /// <summary>
        /// Only Draft or Approved notes can be cancelled, so cancelling twice or cancelling a Closed
        /// note is blocked.
        /// </summary>
        private bool CanCancel()
        {
            return Model.Status == CreditNoteStatus.Draft || Model.Status == CreditNoteStatus.Approved;
        }

        private void Cancel()
        {
            // The status is set on Model before the save, so if SaveOperation returns false the
            // note in memory still reads Cancelled and no refresh is published.
            Model.Status = CreditNoteStatus.Cancelled;
            if (SaveOperation())
            {
                // Model.Invoice is published as is, so subscribers receive null when the note has
                // no invoice.
                EventService.GetEvent<RefreshEvent<Invoice>>().Publish(Model.Invoice);
            }
        }

        DelegateCommand approveCommand;
        public ICommand ApproveCommand
        {
            get
            {
                if (approveCommand == null)
                {
                    approveCommand = new DelegateCommand(Approve, CanApprove);
                }

                return approveCommand;
            }
        }

        /// <summary>
        /// Approves the note and marks its invoice, if it has one, Processed in the same save. The
        /// refresh event only fires when the save succeeds.
        /// </summary>
        private void Approve()
        {
            Model.Status = CreditNoteStatus.Approved;
            if (Model.Invoice != null)
            {
                Model.Invoice.Status = InvoiceStatus.Processed;
            }
            if (SaveOperation())
            {
                EventService.GetEvent<RefreshEvent<Invoice>>().Publish(Model.Invoice);
            }
        }

        private bool CanApprove()
        {
            // Only a Draft can be approved, so approving twice is blocked; once Approved, the note
            // can still be cancelled but not approved again.
            return Model.Status == CreditNoteStatus.Draft;
        }
    }
}
