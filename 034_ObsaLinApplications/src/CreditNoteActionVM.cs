/*
 * Backs the credit note action tabs for one note held in Model. Edit, cancel, Approve and
 * ReturnedProcess are paired by name with can-methods that combine a permission flag, read once in
 * the constructor, with the note's Status and Type. The status-changing actions set Model.Status
 * and then call SaveOperation. cancel and Approve publish an Invoice refresh event only when that
 * save succeeds. View, Edit and changeStatus only navigate with the note id in a query. Printing
 * picks its generator or template list by note type, and the template list is loaded once per
 * instance.
 */
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Grassland.Enterprise.Domain;
using Grassland.Applications;

using Grassland.Foundation;
using Grassland.Declarative;
using ObsaLin.Common;
using ObsaLin.Common.DocumentGeneration;
using Grassland.Enterprise.Common;
using Grassland.Domain;
using Grassland.Enterprise.Domain.DTO;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Grassland.Infrastructure.Event;

namespace ObsaLin.Applications
{
    [AutoCommands]
    public class CreditNoteActionVM : ActionVM<CreditNote>
    {
        /// <summary>
        /// Injected through the Dependency attribute; PrintTemplates and SplitPrint use it to load
        /// templates by document type and by id.
        /// </summary>
        [Dependency]
        public IServiceBase<DocumentTemplate> DocumentTemplates { get; set; }

        /// <summary>
        /// Takes the stock process request that ReturnedProcess submits when a returned note is
        /// received.
        /// </summary>
        [Dependency]
        public IServiceBase<StockProcessDTO> StockProcessDTOs { get; set; }

        /// <summary>
        /// Cache behind PrintTemplates: null until first read, then reused, so a later change of
        /// Model.Type does not reload it.
        /// </summary>
        List<DocumentTemplate> printTemplates;

        /// <summary>
        /// Permission flags are fixed at construction, and each can-method checks its flag before
        /// looking at the note's state.
        /// </summary>
        public bool EnableEdit { get; set; }
        public bool EnableCancel { get; set; }
        public bool EnableApprove { get; set; }
        public bool EnableReturnedProcess { get; set; }

        /// <summary>
        /// canChangeStatus does not read this flag; it is exposed through ShowChangeStatus instead.
        /// </summary>
        public bool EnableChangeStatus { get; set; }

        public CreditNoteActionVM(IConfigurationManager configurationManager, IGrasslandSecurityGuard secGuard)
        {
            // Names Invoice as a related entity to include, since Approve and the refresh events
            // read Model.Invoice.
            includes = new string[] { "Invoice" };
            // With template selection off, every split action in every group becomes a plain
            // action, so Print loses its PrintTemplates split.
            if (!configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Template.TemplateSelection))
            {
                ActionGroups.ForEach(x => x.Actions.Where(y => y.Split).ToList().ForEach(y => { y.Split = false; }));
            }

            EnableEdit = secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.CreditNote.Update));
            EnableCancel = secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.CreditNote.Process.Cancel));
            EnableApprove = secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.CreditNote.Process.Approve));
            EnableReturnedProcess = secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.CreditNote.Process.Received));
            EnableChangeStatus = secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.CreditNote.Process.ChangeStatus));
        }


        #region Print
        [GrasslandActionTab("Print", GroupName = "View", Icon = "Print", Color = "DarkGray", SplitOptions = "PrintTemplates")]
        [AutoCommand]
        void Print()
        {
            var viewData = new DocumentViewData();
            viewData.Data.Id = Model.Id;
            viewData.DocumentName = Model.Document.DocumentId;
            NavigationService.RequestDocument(Model.Type == CreditNoteType.SalesReturn ? typeof(CreditNoteDocumentGenerator) : typeof(SalesProtectionDocumentGenerator), viewData);
        }



        [AutoCommand]
        [GrasslandActionTab("View", GroupName = "Edit", Icon = "FileTextOutline", Color = "CornFlowerBlue")]
        void View()
        {
            var query = new UriQuery();
            query.Add("id", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(CreditNoteV), query);
        }

        #endregion 
        #region Edit
        [AutoCommand]
        [GrasslandActionTab("Edit", GroupName = "Edit", Icon = "Edit", Color = "#fa981c")]
        void Edit()
        {
            var query = new UriQuery();
            query.Add("id", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(CreditNoteNewV), query);
        }

        bool canEdit()
        {
            if (!EnableEdit)
            {
                return false;
            }
            // Cancelled and Closed notes are final and cannot be edited.
            return Model.Status !=CreditNoteStatus.Cancelled && Model.Status != CreditNoteStatus.Closed;
        }
        #endregion

        #region Cancel


        bool canCancel()
        {
            if (!EnableCancel)
            {
                return false;
            }
            // Only Draft or Approved notes can be cancelled; Received notes cannot.
            return Model.Status == CreditNoteStatus.Draft || Model.Status == CreditNoteStatus.Approved;
        }

        [GrasslandActionTab("cancel", GroupName = "Edit", Icon = "Times", Color = "#ea5238")]
        [AutoCommand]
        void cancel()
        {
            // The status change and save happen only inside the callback and only on confirmation,
            // so declining leaves the model untouched.
            this.InteractionService.Raise(new Confirmation { Title = "Cancel Confirmation", Content = $"Are you sure you want to cancel {ItemIdentifier(Model)}?" }, cf =>
              {
                  if ((cf as Confirmation).Confirmed)
                  {
                      this.Model.Status = CreditNoteStatus.Cancelled;

                      // The refresh event depends on the save result, but the notice below is
                      // shown in both cases.
                      if (SaveOperation())
                      {
                          EventService.GetEvent<RefreshEvent<Invoice>>().Publish(Model.Invoice);
                      }

                      // Convert builds the notice title and content from the note for the
                      // Cancelled status.
                      Notification notification = this.Model.Convert(CreditNoteStatus.Cancelled);
                      this.InteractionService.Info(notification.Content.ToString(), notification.Title);
                  }
              });

        }
        #endregion

        #region Approve
        [GrasslandActionTab("Approve", GroupName = "Workflow", Icon = "Flag", Color = "LimeGreen")]
        [AutoCommand]
        void Approve()
        {
            // The note becomes Approved and, when an invoice is loaded, the invoice becomes
            // Processed, both before SaveOperation is called.
            this.Model.Status = CreditNoteStatus.Approved;
            if (this.Model.Invoice != null)
            {
                this.Model.Invoice.Status = InvoiceStatus.Processed;
            }
            if (SaveOperation())
            {
                EventService.GetEvent<RefreshEvent<Invoice>>().Publish(Model.Invoice);
            }


        }

        /// <summary>
        /// Approval applies only to SalesProtection notes still in Draft; SalesReturn notes go
        /// through ReturnedProcess instead.
        /// </summary>
        bool canApprove()
        {
            if (!EnableApprove)
            {
                return false;
            }
            return this.Model.Status == CreditNoteStatus.Draft && this.Model.Type == CreditNoteType.SalesProtection;
        }
        #endregion

        #region ReturnedProcess
        [GrasslandActionTab("ReturnedProcess", GroupName = "Workflow", Icon = "Truck", Color = "DarkKhaki",ActionName = "Receive")]
        [AutoCommand]
        void ReturnedProcess()
        {
            // Sets Received and submits a CreditNoteReceived stock request for this note before
            // saving. Unlike cancel and Approve, it publishes no Invoice refresh event.
            this.Model.Status = CreditNoteStatus.Received;
            StockProcessDTOs.Submit(new StockProcessDTO { Type = StockProcessType.CreditNoteReceived, StockDocumentId = Model.Id });
            SaveOperation();
        }

        bool canReturnedProcess()
        {
            if (!EnableReturnedProcess)
            {
                return false;
            }
            // Receiving applies only to SalesReturn notes that are not Cancelled or Closed, and
            // only once.
            return this.Model.Status != CreditNoteStatus.Received && this.Model.Status != CreditNoteStatus.Cancelled && this.Model.Status != CreditNoteStatus.Closed && this.Model.Type == CreditNoteType.SalesReturn;
        }
        #endregion

        #region ChangeStatus
        [AutoCommand]
        [GrasslandActionTab("changeStatus", GroupName = "Workflow", Icon = "FlagCheckered")]
        void changeStatus()
        {
            var query = new UriQuery();
            // Passes the assembly-qualified name of the model type as type, together with id, to
            // DocumentStatusChangeV.
            query.Add("type", this.Model.GetType().AssemblyQualifiedName);
            query.Add("id", Model.Id.ToString());

            NavigationService.RequestNavigateAction(typeof(DocumentStatusChangeV), query);
        }

        /// <summary>
        /// Always true; the permission flag is exposed separately through ShowChangeStatus.
        /// </summary>
        bool canChangeStatus()
        {
            return true;
        }

        public bool ShowChangeStatus
        {
            get
            {
                return this.EnableChangeStatus;
            }
        }
        #endregion

        #region SplitPrintCommand


        public List<DocumentTemplate> PrintTemplates
        {
            get
            {
                // On first read, SalesReturn notes get templates whose DocumentType is CreditNote
                // and all other types get SalesProtection, matching the split in Print.
                if (printTemplates == null)
                {
                    if (Model.Type == CreditNoteType.SalesReturn)
                    {
                        printTemplates = DocumentTemplates.GetCollection("it.DocumentType = 'CreditNote'").ToList();
                    }
                    else
                    {
                        printTemplates = DocumentTemplates.GetCollection("it.DocumentType = 'SalesProtection'").ToList();
                    }
                }
                return printTemplates;
            }
        }

        [AutoCommand]
        void SplitPrint(DocumentTemplate documentTemplate)
        {
            // Reloads the chosen template by its id, so the generator receives the stored template
            // rather than the list entry passed in.
            documentTemplate = DocumentTemplates.GetItem(documentTemplate.Id.ToString());
            if (Model != null)
            {
                var viewData = new DocumentViewData();
                viewData.Data.Id = Model.Id;
                viewData.DocumentName = Model.Document.DocumentId;
                viewData.Data.Template = documentTemplate;
                // Uses CreditNoteDocumentGenerator whatever Model.Type is, whereas Print chooses
                // by type.
                NavigationService.RequestDocument(typeof(CreditNoteDocumentGenerator), viewData);
            }
        }
        #endregion
    }
}
