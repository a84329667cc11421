/*
 * Action view model for a single purchase requisition. It exposes ribbon commands that navigate to
 * the edit view or set Model.Status and then persist it through SaveOperation. Each command has a
 * matching can-method that decides, from the current status, whether the command is offered.
 * Cancel differs from the others: it first asks for confirmation and only changes the status if
 * the user accepts.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;

using Microsoft.Practices.Prism.Interactivity;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using Microsoft.Practices.Prism;

using Grassland.Infrastructure;

namespace GarbeZo.Applications
{
    [AutoCommands]
    [SuppressMessage("", "CA1001")]
    public class PurchaseRequisitionActionVM : ActionVM<PurchaseRequisition>
    {

        [GrasslandActionTab("Edit", GroupName = "Edit",Icon ="Edit", Color="#fa981c")]
        [AutoCommand]
        void Edit()
        {
            // The requisition id is passed as "id" so that the edit view loads this same record.
            UriQuery query = new UriQuery();
            query.Add("id", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(PurchaseRequisitionEditV), query);
        }

        bool canEdit()
        {
            // Editing is blocked once the requisition is Canceled or Closed.
            return Model.Status != PurchaseRequisitionStatus.Canceled && Model.Status != PurchaseRequisitionStatus.Closed;
        }

        [GrasslandActionTab("approve", GroupName = "Operation", Icon = "Flag", Color = "LimeGreen")]
        [AutoCommand]
        void approve()
        {
            Model.Status = PurchaseRequisitionStatus.Approved;
            SaveOperation();
        }

        bool canApprove()
        {
            // Approval is offered from every status except Approved, including Rejected, Canceled
            // and Closed.
            return Model.Status != PurchaseRequisitionStatus.Approved  ;
        }


        [GrasslandActionTab("reject", GroupName = "Operation", Icon = "Flag", Color = "#ea5238")]
        [AutoCommand]
        void reject()
        {
            Model.Status = PurchaseRequisitionStatus.Rejected;
            SaveOperation();
        }

        bool canReject()
        {
            // Rejection is offered from every status except Rejected.
            return Model.Status != PurchaseRequisitionStatus.Rejected;
        }


        bool canCancel()
        {
            // Cancelling is allowed only from Draft, Open or Approved.
            return Model.Status == PurchaseRequisitionStatus.Draft || Model.Status == PurchaseRequisitionStatus.Open || Model.Status == PurchaseRequisitionStatus.Approved;
        }


        [AutoCommand]
        [GrasslandActionTab("Cancel", GroupName = "Edit", Icon = "Times", Color = "#ea5238")]
        void Cancel()
        {
            // The dialog result comes back in the callback. If the user declines, the model is
            // left unchanged and nothing is saved.
            InteractionService.Raise(new Confirmation() { Title = "Cancel Confirmation", Content = $"Are you sure you want to cancel {ItemIdentifier(Model)}?" }, cf =>
            {
                if ((cf as Confirmation).Confirmed)
                {
                    Model.Status = PurchaseRequisitionStatus.Canceled;
                    SaveOperation();
                }
            });
        }

        [GrasslandActionTab("close", GroupName = "Operation", Icon = "Times", Color = "#ea5238")]
        [AutoCommand]
        void close()
        {
            Model.Status = PurchaseRequisitionStatus.Closed;
            SaveOperation();
        }

        /// <summary>
        /// Closing is offered from every status except Canceled, including Closed itself.
        /// </summary>
        bool canClose()
        {
            return Model.Status != PurchaseRequisitionStatus.Canceled;
        }

    }
}
