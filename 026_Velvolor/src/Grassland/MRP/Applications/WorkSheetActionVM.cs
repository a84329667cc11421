/*
 * Provides the print, cancel and approve actions for a WorkSheet model. Print fills a
 * DocumentViewData with the model's id and document identifier and passes it to the navigation
 * service. Cancel changes the model's status and then saves it through SaveOperation. Approve
 * submits a worksheet-type MaterialProcessDTO through the injected MaterialProcessDTOs service and
 * then publishes a refresh event for the model. canCancel and canApprove first check a security
 * rule and only then look at the current status.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO.Material;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Grassland.MRP.Common;
using Microsoft.Practices.Unity;

namespace Grassland.MRP.Applications
{

    [AutoCommands]
    public class WorkSheetActionVM : ActionVM<WorkSheet>
    {
        #region Custom

        /// <summary>
        /// Unity sets this through property injection, and approve uses it, so it must be set
        /// before approve runs.
        /// </summary>
        [Dependency]
        public IServiceBase<MaterialProcessDTO> MaterialProcessDTOs { get; set; }

        private DelegateCommand printCommand;

        public ICommand PrintCommand
        {
            get
            {
                // The command is created on first access and cached, so every read returns the
                // same instance.
                return printCommand ?? (printCommand = new DelegateCommand(print));
            }
        }

        private void print()
        {
            var context = new DocumentViewData();
            context.DocumentType = "WorkSheet";
            context.Data.Id = Model.Id;
            context.DocumentName = Model.Document.DocumentId;
            this.NavigationService.RequestDocument(typeof(WorkSheet), context);
        }

        #endregion

        [AutoCommand]
        [GrasslandActionTab("cancel",
            GroupName = "Operation", Icon = "Close", Color = "#ea5238")]
        private void cancel()
        {
            this.Model.Status = WorkSheetStatus.Canceled;
            // The status is set on the model first so that the save stores the cancelled state.
            this.SaveOperation();
        }

        private bool canCancel()
        {
            if (!this.SecurityGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.WorkSheet.Cancel)))
            {
                return false;
            }

            return this.Model.Status != WorkSheetStatus.Canceled;
        }

        [GrasslandActionTab("approve",
            GroupName = "Operation", Icon = "Flag", Color = "Green")]
        [AutoCommand]
        private void approve()
        {
            this.MaterialProcessDTOs.Submit(new MaterialProcessDTO()
            {
                Type = MaterialProcessType.WorkSheet,
                WorkSheetId = this.Model.Id
            });

            // The event is published only after Submit returns, so listeners refresh after the
            // approval request has been made.
            this.EventService.GetEvent<RefreshEvent<WorkSheet>>().Publish(this.Model);
        }

        /// <summary>
        /// False without the approve permission or when the worksheet is already approved or cancelled.
        /// </summary>
        private bool canApprove()
        {
            if (!this.SecurityGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.WorkSheet.Approve)))
            {
                return false;
            }

            return this.Model.Status != WorkSheetStatus.Confirmed && this.Model.Status != WorkSheetStatus.Cancelled;
        }
    }
}
