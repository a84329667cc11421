/*
 * A view model for the actions on one purchase order. The constructor reads configuration switches
 * and authorization rules once into the Enable flags. The Show properties and the can methods then
 * combine those flags with the current order's Status. Each command either navigates to another
 * view with the order id in a UriQuery, or sets Status and calls SaveOperation. Print templates
 * are fetched once and cached.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using GarbeZo.Common;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarbeZo.Applications
{
    [AutoCommands]
    public class PurchaseOrderActionVM : ActionVM<PurchaseOrder>
    {
        public PurchaseOrderActionVM(IConfigurationManager configurationManager,
            IServiceBase<DocumentTemplate> templates,
            IGrasslandSecurityGuard secGuard)
        {
            // Solve Style
            if (!(configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Template.TemplateSelection)))
            {
                // With template selection off, every action marked Split is turned back into a
                // plain action. The ToList copy is taken so the flags can change while iterating
                // over a separate list.
                ActionGroups.ForEach(x => x.Actions.Where(y => y.Split).ToList().ForEach(y => y.Split = false));
            }

            // Enable Control
            EnableGoodsReceive = configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.GoodsReceiving.Enable)
                && !(configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Purchasing.ProcessInventory));
            EnablePurchasingPayment = configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.PurchasePayment.Enable);
            EnableChangeStatus = secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Purchasing.ChangeStatus));
            EnableEdit = secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Purchasing.Update));
            EnableCancel = secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Purchasing.Cancel));
            EnableDelivery = secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Purchasing.Delivery));
            // Direct payment needs the ApplyPayment permission and is off whenever purchase
            // invoices are enabled. Given the same configuration value, this flag and
            // EnablePurchaseInvoice are never both true.
            EnableApplyPayment = secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Purchasing.ApplyPayment)) &&
                !configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.PurchaseInvoice.Enable);
            EnableClose = secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Purchasing.Close));
            EnablePurchaseInvoice = configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.PurchaseInvoice.Enable);
            // Inject models
            this.DocumentTemplates = templates;
        }

        /// <summary>
        /// These flags are computed only in the constructor. Later changes to configuration or
        /// permissions are not picked up unless something sets the flags again.
        /// </summary>
        public bool EnableGoodsReceive { get; set; }

        public bool EnablePurchasingPayment { get; set; }

        public bool EnableChangeStatus { get; set; }

        public bool EnableEdit { get; set; }

        public bool EnableCancel { get; set; }

        public bool EnableDelivery { get; set; }

        public bool EnableApplyPayment { get; set; }

        public bool EnableClose { get; set; }

        public bool EnablePurchaseInvoice { get; set; }

        [GrasslandActionTab("Print", GroupName = "View", Icon = "Print", Color = "DarkGray", SplitOptions = "PrintTemplates")]
        [AutoCommand]
        void Print()
        {
            var eventParameter = new DocumentViewData();
            // Only the order id and document id are sent, so no template is chosen here, unlike
            // SplitPrint.
            eventParameter.Data.Id = Model.Id;
            eventParameter.DocumentName = Model.Document.DocumentId;
            NavigationService.RequestDocument(typeof(PurchaseOrder), eventParameter);
        }

        /// <summary>
        /// Unity can also set this property after construction, on top of the constructor
        /// assignment.
        /// </summary>
        [Dependency]
        public IServiceBase<DocumentTemplate> DocumentTemplates { get; set; }

        List<DocumentTemplate> printTemplates;

        /// <summary>
        /// Gets the templates which are accord with the data type.
        /// </summary>
        /// <value>The templates.</value>
        public List<DocumentTemplate> PrintTemplates
        {
            // Loaded on the first read and kept for the life of this instance, so templates added
            // later are not seen. The filter keeps templates whose DocumentType is PurchaseOrder.
            get { if (printTemplates == null) printTemplates = DocumentTemplates.GetCollection("it.DocumentType = 'PurchaseOrder'").ToList(); return printTemplates; }
        }

        [AutoCommand]
        void SplitPrint(DocumentTemplate documentTemplate)
        {
            // Only the Id of the passed template is used. The instance fetched from
            // DocumentTemplates is the one attached to the request.
            documentTemplate = DocumentTemplates.GetItem(documentTemplate.Id.ToString());
            // Without a Model nothing is requested, though the template lookup above has already
            // run.
            if (Model != null)
            {
                var eventParameter = new DocumentViewData();
                eventParameter.Data.Id = Model.Id;
                eventParameter.DocumentName = Model.Document.DocumentId;
                eventParameter.Data.Template = documentTemplate;
                NavigationService.RequestDocument(typeof(PurchaseOrder), eventParameter);
            }
        }

        [GrasslandActionTab("Delivery", GroupName = "Operation", ActionName = "Goods Receive", Icon = "Truck", Color = "DarkKhaki")]
        [AutoCommand]
        void Delivery()
        {
            var param = new UriQuery();
            // The goods received note editor receives the order id together with the "new" entry.
            param.Add("purchaseorderid", Model.Id.ToString());
            param.Add("new", "new");
            NavigationService.RequestNavigateAction(typeof(GoodsReceivedNoteEditV), param);
        }

        public bool ShowDelivery
        {
            get { return EnableGoodsReceive; }
        }

        /// <summary>
        /// Requires the Delivery permission, then any status except Canceled or Received. For
        /// example, a Draft order with permission gives true, and a Received order gives false.
        /// </summary>
        bool canDelivery()
        {
            if (!EnableDelivery)
            {
                return false;
            }
            return Model.Status != PurchaseOrderStatus.Canceled && Model.Status != PurchaseOrderStatus.Received;
        }

        [AutoCommand]
        [GrasslandActionTab("ApplyPayment", GroupName = "Operation", Icon = "Money", Color = "MediumSeaGreen")]
        void ApplyPayment()
        {
            var param = new UriQuery();
            param.Add("new", "new");
            param.Add("purchaseorderid", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(PaymentEditV), param);
        }

        public bool ShowApplyPayment
        {
            get { return EnablePurchasingPayment; }
        }

        bool canApplyPayment()
        {
            if (!EnableApplyPayment)
            {
                return false;
            }
            // Unlike delivery, a Received order can still take a payment, while a Closed one
            // cannot.
            return Model.Status != PurchaseOrderStatus.Canceled && Model.Status != PurchaseOrderStatus.Closed;
        }

        [GrasslandActionTab("Close", GroupName = "Operation", Icon = "Close", Color = "#ea5238")]
        [AutoCommand]
        void Close()
        {
            // Status is set before SaveOperation so that the save includes Closed.
            Model.Status = PurchaseOrderStatus.Closed;
            SaveOperation();
        }

        public bool ShowClose
        {
            get { return EnablePurchasingPayment; }
        }

        bool canClose()
        {
            if (!EnableClose)
            {
                return false;
            }
            // Closing is allowed only from Draft. Every other status, including Received, gives
            // false.
            return Model.Status == PurchaseOrderStatus.Draft;
        }

        [AutoCommand]
        [GrasslandActionTab("changeStatus", GroupName = "Operation", Icon = "FlagCheckered")]
        void changeStatus()
        {
            var user = new UriQuery();
            // The assembly-qualified type name plus the id lets the status-change view identify
            // which document to load.
            user.Add("type", this.Model.GetType().AssemblyQualifiedName);
            user.Add("id", this.Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(DocumentStatusChangeV), user);
        }

        /// <summary>
        /// Depends only on the permission; the order's status is not checked.
        /// </summary>
        public bool canChangeStatus()
        {
            return EnableChangeStatus;
        }

        [GrasslandActionTab("View", GroupName = "Edit", Icon = "FileTextOutline", Color = "CornFlowerBlue")]
        [AutoCommand]
        void View()
        {
            var param = new UriQuery();
            param.Add("id", this.Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(PurchaseOrderV), param);
        }

        [AutoCommand]
        [GrasslandActionTab("Edit", GroupName = "Edit", Icon = "Edit", Color = "#fa981c")]
        void Edit()
        {
            var param = new UriQuery();
            param.Add("id", this.Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(PurchaseOrderEditV), param);
        }

        bool canEdit()
        {
            if (!EnableEdit)
            {
                return false;
            }
            // Editing stays available in every status except Canceled, including Closed.
            return this.Model.Status != PurchaseOrderStatus.Canceled;
        }

        bool canCancel()
        {
            if (!EnableCancel)
            {
                return false;
            }
            // For example, Draft or Received gives true, while Closed or Canceled gives false.
            return Model.Status != PurchaseOrderStatus.Closed && Model.Status != PurchaseOrderStatus.Canceled;
        }

        [GrasslandActionTab("Cancel", GroupName = "Edit", Icon = "Times", Color = "#ea5238")]
        [AutoCommand]
        void Cancel()
        {
            // Cancelling from any status the can check allows, then saving immediately.
            this.Model.Status = PurchaseOrderStatus.Canceled;
            SaveOperation();
        }

        [AutoCommand]
        [GrasslandActionTab("issuePurchaseInvoice", GroupName = "Operation", Icon = "File", Color = "Teal")]
        void issuePurchaseInvoice()
        {
            var param = new UriQuery();
            param.Add("purchaseOrderId", Model.Id.ToString());
            // Opened through RequestWork rather than RequestNavigateAction, with the order id as
            // the only parameter.
            NavigationService.RequestWork(typeof(PurchaseInvoiceEditV), param);
        }

        public bool ShowIssuePurchaseInvoice
        {
            get { return EnablePurchaseInvoice; }
        }
    }
}
