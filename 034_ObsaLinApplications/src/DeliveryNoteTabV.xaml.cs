/*
 * A ribbon tab for delivery notes, marked with RibbonContextual naming DeliveryNoteContextualTabV,
 * whose view model acts on the selected note in Model. Print hands an InteractionDocument to
 * InteractionService, and Cancel marks the note cancelled and submits it through Service.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for DeliveryNoteTabV.xaml
    /// </summary>
    [RibbonContextual(typeof(DeliveryNoteContextualTabV))]
    public partial class DeliveryNoteTabV : RibbonTab
    {
        public DeliveryNoteTabV(DeliveryNoteTabVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }

    public class DeliveryNoteTabVM : GrasslandMenuVM<DeliveryNote>
    {
        private DelegateCommand printCommand;
        public ICommand PrintCommand
        {
            get
            {
                // The command is built on first access and the same instance is returned on each
                // later get.
                return printCommand ?? (printCommand = new DelegateCommand(Print));
            }
        }

        private void Print()
        {
            if (Model != null)
            {
                // Nothing is raised when no note is selected; otherwise the document carries the
                // delivery-note type, the note's Id and its document number as the name.
                var doc = new InteractionDocument();
                doc.Parameters.DocumentType = CRMDocumentType.DeliveryNote.ToString();
                doc.Parameters.Data.Id = Model.Id;
                doc.Parameters.DocumentName = Model.Document.DocumentId;
                InteractionService.Raise(doc);
            }
        }

        private DelegateCommand cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                // CanCancel gates this command, so Cancel itself has no null check and depends on
                // Model being set.
                return cancelCommand ?? (cancelCommand = new DelegateCommand(Cancel, CanCancel));
            }
        }

        private void Cancel()
        {
            // Only the status is changed before the whole model is submitted.
            Model.Status = DeliveryNoteStatus.Cancelled;
            Service.Submit(Model);
        }

        /// <summary>
        /// A note that is already cancelled cannot be cancelled again, and nothing can be cancelled
        /// while no note is selected.
        /// </summary>
        private bool CanCancel()
        {
            return Model != null && Model.Status != DeliveryNoteStatus.Cancelled;
        }
    }
}
