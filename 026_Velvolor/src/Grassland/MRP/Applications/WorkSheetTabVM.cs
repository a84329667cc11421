/*
 * Ribbon tab view model for one work sheet (Model), offering print, approve and cancel commands.
 * The constructor puts Approve and Cancel into an "Operation" action group for the tab. Each
 * command is created on first read of its property and then cached. The can-execute checks test
 * the security guard first and then Model's status. Cancel sets the status and saves through the
 * inherited SaveOperation; approve calls the service and then publishes a refresh event.
 */
using Microsoft.Practices.Prism.Regions;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Grassland.MRP.Common;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure.Interaction;
using Grassland.Applications;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using Grassland.Infrastructure.Event;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Enterprise.Common;

namespace Grassland.MRP.Applications
{
    public class WorkSheetTabVM : GrasslandMenuVM<WorkSheet>
    {
        /// <summary>
        /// Set by Unity property injection after construction, so it is still null inside the
        /// constructor.
        /// </summary>
        [Dependency]
        public IWorkSheetService WorkSheetService { get; set; }
        private DelegateCommand printCommand;
        public System.Windows.Input.ICommand PrintCommand
        {
            get { return printCommand ?? (printCommand = new DelegateCommand(print)); }
        }
        private void print()
        {
            // With no sheet loaded, printing does nothing.
            if (Model == null)
                return;
            // The interaction carries the "WorkSheet" document type, the sheet's Id and its
            // document number as the name, with template choice enabled.
            var newNotification = new InteractionDocument();
            newNotification.Parameters.DocumentType = "WorkSheet";
            newNotification.Parameters.Data.Id = Model.Id;
            newNotification.Parameters.DocumentName = Model.Document.DocumentId;
            newNotification.TemplateEnabled = true;

            InteractionService.Raise(newNotification);
        }
        public List<TabActionGroup> ActionGroups { get; set; }
        /// <summary>
        /// Reading ApproveCommand and CancelCommand here creates both commands during construction,
        /// so the tab actions hold the same instances the properties return later.
        /// </summary>
        public WorkSheetTabVM() : base(true) {
            ActionGroups = new List<TabActionGroup>()
            {
               new TabActionGroup(){Header = "Operation",
                    Actions = new List<TabAction>()
                    {
                        new TabAction(){Name = "Approve", LargeImage = @"/Grassland.Infrastructure;component/Images/document_mark_as_final.png", Command =ApproveCommand},
                        new TabAction(){Name = "Cancel", LargeImage = @"/Grassland.Infrastructure;component/Images/cross.png", Command =CancelCommand}
                    }
                }
            };
        }
        private DelegateCommand cancelCommand;
        public System.Windows.Input.ICommand CancelCommand
        {
            get { return cancelCommand ?? (cancelCommand = new DelegateCommand(cancel, canCancel)); }
        }
        private void cancel()
        {
            // Only the status changes here; canCancel has already refused sheets that are
            // cancelled or that the user may not cancel.
            Model.Status = WorkSheetStatus.Cancelled;
            SaveOperation();
        }
        /// <summary>
        /// A sheet can be cancelled when the user holds the Cancel rule and it is not already
        /// cancelled, so closed sheets can still be cancelled.
        /// </summary>
        private bool canCancel()
        {
 
            if(!SecurityGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x=>x.WorkSheet.Cancel)))
            {
                return false;
            }
            if(Model.Status == WorkSheetStatus.Cancelled)
            {
                return false;
            }
            return true;

        }
        private DelegateCommand approveCommand;
        public System.Windows.Input.ICommand ApproveCommand
        {
            get { return approveCommand ?? (approveCommand = new DelegateCommand(approve, canApprove)); }
        }
        /// <summary>
        /// The injected WorkSheetService must also implement IExtraWorkSheetService, or the cast
        /// throws before anything is approved.
        /// </summary>
        private void approve()
        {
            ((IExtraWorkSheetService)WorkSheetService).WorkSheetApproved(Model.Id);
            // approve does not change Model itself; after the service call it publishes the sheet
            // on the WorkSheet RefreshEvent.
            EventService.GetEvent<RefreshEvent<WorkSheet>>().Publish(Model);
        }

        /// <summary>
        /// The permission is checked before the status, so a user without the Approve rule gets
        /// false whatever the sheet's status.
        /// </summary>
        private bool canApprove()
        {
            if (!SecurityGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.WorkSheet.Approve)))
            {
                return false;
            }
            // Closed and cancelled sheets cannot be approved.
            if (Model.Status == WorkSheetStatus.Closed || Model.Status == WorkSheetStatus.Cancelled)
            {
                return false;
            }
            return true;

        }
    }
}
