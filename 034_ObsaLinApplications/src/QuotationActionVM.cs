/*
 * Builds the action buttons for one quotation. The constructor reads the user's permissions once
 * into the Enable* flags, and it clears Split on every action when template selection is turned
 * off. Navigation actions (Print, Invoice, Edit, View, Copy, change status) put Model.Id into a
 * request to another view. Reject, approve and a confirmed Cancel write Model.Status and then call
 * SaveOperation. The can* methods combine a permission flag with the quotation's current status.
 * Print templates are fetched once, on first read, and cached for the life of the view model.
 */
using System;
using System.Linq;
using Grassland.Domain;
using Grassland.Foundation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using ObsaLin.Common;
using Microsoft.Practices.Unity;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Grassland.Applications;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Modularity;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;

namespace ObsaLin.Applications
{
    [AutoCommands]
    public class QuotationActionVM : ActionVM<Quotation>       
    {
        /// <summary>
        /// Unity sets [Dependency] properties only after the constructor has run, so the
        /// constructor reads configuration from its parameter rather than from this property.
        /// </summary>
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        /// Each permission is checked once here, so a permission that changes later is not seen
        /// until a new instance is built.
        /// </summary>
        public QuotationActionVM(IConfigurationManager configurationManager, IGrasslandSecurityGuard secGuard)
        {
            // 如果没启用模板选择，则将所有支持模板打印的按钮取消模板的显示
            if (!(configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Template.TemplateSelection))) {
                // Only actions whose Split is true are touched, and they are set to false. When
                // template selection is enabled, every action keeps its declared Split.
                ActionGroups.ForEach(x=>x.Actions.Where(y => y.Split).ToList().ForEach(y => y.Split = false));
            }
            // 取消
            this.EnableCancel = secGuard.Authorized(RuleSet<CRMAuthorizationRules>
                .Rule(x => x.Quotation.Process.Cancel));

            // 编辑
            this.EnableEdit = secGuard.Authorized(RuleSet<CRMAuthorizationRules>
                .Rule(x => x.Quotation.Update));

            // 更改状态
            this.EnableChangeStatus = secGuard.Authorized(RuleSet<CRMAuthorizationRules>
                .Rule(x => x.Quotation.Process.ChangeStatus));

            // 驳回
            this.EnableReject = secGuard.Authorized(RuleSet<CRMAuthorizationRules>
                .Rule(x => x.Quotation.Process.Approve));

            // 审批
            this.EnableApprove = secGuard.Authorized(RuleSet<CRMAuthorizationRules>
                .Rule(x => x.Quotation.Process.Approve));

        }

        #region 权限
        // 取消
        public bool EnableCancel { get; set; }
        // 编辑
        public bool EnableEdit { get; set; }
        // 查看
        public bool EnableView { get; set; }
        // 更改状态
        public bool EnableChangeStatus { get; set; }
        // 驳回
        public bool EnableReject { get; set; }
        // 审批
        public bool EnableApprove { get; set; }

        #endregion

        #region Print

        /// <summary>
        /// Stays null until PrintTemplates is first read.
        /// </summary>
        private List<DocumentTemplate> printTemplates;

        /// <summary>
        /// Injected after construction, so it can be used only from commands and properties, never
        /// from the constructor.
        /// </summary>
        [Dependency]
        public IServiceBase<DocumentTemplate> DocumentTemplates { get; set; }

        [AutoCommand]
        [GrasslandActionTab("Print", GroupName = "View", Icon = "Print", Color = "DarkGray", SplitOptions = "PrintTemplates")]
        void Print()
        {
            // 申请打印报告
            DocumentViewData viewData = new DocumentViewData();
            // Sends no Template, so the document is requested without a chosen template, unlike
            // SplitPrint.
            viewData.Data.Id = this.Model.Id;
            viewData.DocumentName = Model.Document.DocumentId;
            this.NavigationService.RequestDocument(typeof(Quotation), viewData);
        }
        [AutoCommand]
        private void SplitPrint(Grassland.Domain.DocumentTemplate documentTemplate)
        {
            // Reloads the template from the service by its Id (converted to string), so the
            // service's copy replaces the item passed in from the split list.
            documentTemplate = DocumentTemplates.GetItem(documentTemplate.Id.ToString());
            DocumentViewData viewData;
            // When no quotation is loaded, nothing is requested and the reloaded template is
            // discarded.
            if (Model != null)
            {
                viewData = new DocumentViewData();
                viewData.Data.Id = this.Model.Id;
                viewData.DocumentName = Model.Document.DocumentId;
                // Setting the template is the only step that SplitPrint adds to Print.
                viewData.Data.Template = documentTemplate;
                this.NavigationService.RequestDocument(typeof(Quotation), viewData);
            }
        }

        public List<DocumentTemplate> PrintTemplates
        {
            get
            {
                // The first read runs the filter query and stores the list. Later reads return
                // that same list, so new templates show up only on a new instance. An empty result
                // is also cached, because it is a non-null list.
                return printTemplates ?? (printTemplates = DocumentTemplates.GetCollection("it.DocumentType = 'Quotation'").ToList());
            }
        }
        #endregion


        // Button 转发票 操作
        [AutoCommand]
        [GrasslandActionTab("Invoice", ActionName = "Convert to Invoice", GroupName = "Operation", Icon = "Legal", Color = "DarkOrange")]
        private void Invoice() {

            // 打开单据
            UriQuery viewParameter = new UriQuery();
            // Both values travel as strings in the navigation query to InvoiceNewV, with the
            // quotation id under the key "quotationid".
            viewParameter.Add("new", "new");
            viewParameter.Add("quotationid", this.Model.Id.ToString());
            this.NavigationService.RequestNavigateAction(typeof(InvoiceNewV), viewParameter);

        }

        #region 开单：报价单转发票
        /// <summary>
        /// 是否显示转发单按钮
        /// </summary>
        public bool ShowInvoice
        {
            get
            {
                // The setting is read again on every get, so a configuration change shows on the
                // next read.
                return ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Quotation.Enable);
            }
        }

        /// <summary>
        /// 能否转发单
        /// </summary>
        /// <returns></returns>
        public bool canInvoice() {
            // Needs the invoice create permission. The quotation must not be Rejected or
            // Converted.
            return SecurityGuard.Authorized(RuleSet<CRMAuthorizationRules>
               .Rule(x => x.Invoice.Create)) && this.Model.Status != Grassland.Enterprise.Domain.QuotationStatus.Converted && this.Model.Status != Grassland.Enterprise.Domain.QuotationStatus.Rejected && this.Model.Status != Grassland.Enterprise.Domain.QuotationStatus.Converted;
        }
        #endregion

        #region Cancel
        // Button 取消 操作
        [AutoCommand]
        [GrasslandActionTab("Cancel", GroupName = "Operation", Icon = "Times", Color = "#ea5238")]
        private void Cancel()
        {
            // The callback gets the dialog's result. The status changes and the save runs only
            // when the user confirms, so dismissing the dialog leaves the model untouched.
            InteractionService.Raise(new Confirmation()
            {
                Title = "Cancel Confirmation",
                Content = string.Format("Are you sure you want to cancel {0}?", ItemIdentifier(Model))
            },
            cf =>
            {
                // cf is the Confirmation raised above, so the cast is not null.
                if ((cf as Confirmation).Confirmed)
                {
                    this.Model.Status = Grassland.Enterprise.Domain.QuotationStatus.Converted;
                    SaveOperation();
                }
            });

        }

        /// <summary>
        /// Requires both the cancel permission and a status other than Rejected or Converted.
        /// </summary>
        public bool canCancel()
        {
            // Blocked by the same statuses as canInvoice: Rejected and Converted.
            return this.EnableCancel && this.Model.Status != Grassland.Enterprise.Domain.QuotationStatus.Converted && this.Model.Status != Grassland.Enterprise.Domain.QuotationStatus.Rejected && this.Model.Status != Grassland.Enterprise.Domain.QuotationStatus.Converted;
        }
        #endregion

        #region Edit
        /// <summary>
        /// 编辑
        /// </summary>
        [AutoCommand]
        [GrasslandActionTab("Edit", GroupName = "Edit", Icon = "Edit", Color = "#fa981c")]
        void Edit()
        {

            UriQuery viewParameter =new UriQuery();
            // Edit sends only the id to QuotationNewV. Copy sends the same id to the same view
            // plus a "copy" key.
            viewParameter.Add("id", this.Model.Id.ToString());
            this.NavigationService.RequestNavigateAction(typeof(QuotationNewV), viewParameter);
        }

        bool canEdit()
        {
            // Permission is checked first. Without it, edit is blocked whatever the status is.
            if (!this.EnableEdit)
            {
                return false;
            }
            // Converted is the only status that blocks editing. A Rejected or Approved quotation
            // can still be edited when EnableEdit is true.
            if (this.Model.Status == Grassland.Enterprise.Domain.QuotationStatus.Converted)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region View
        [AutoCommand]
        [GrasslandActionTab("View", GroupName = "View", Icon = "FileTextOutline", Color = "CornFlowerBlue")]
        private void View()
        {
            UriQuery viewParameter = new UriQuery();
            viewParameter.Add("id", this.Model.Id.ToString());

            this.NavigationService.RequestNavigateAction(typeof(QuotationV), viewParameter);
        }

        #endregion

        #region Copy

        // Button 复制 操作
        [AutoCommand]
        [GrasslandActionTab("Copy", GroupName = "Edit", Icon = "Copy", Color = "CornFlowerBlue")]
        private void Copy()
        {
            UriQuery viewParameter = new UriQuery();
            viewParameter.Add("id", this.Model.Id.ToString());
            // This extra key is the only thing that sets this request apart from Edit's.
            viewParameter.Add("copy", "copy");
            // 打开新的创建报价单页面
            this.NavigationService.RequestNavigateAction(typeof(QuotationNewV), viewParameter);

        }
        #endregion

        #region 更改状态
        //更改review状态

        [AutoCommand]
        [GrasslandActionTab("changeStatus", GroupName = "Edit", Icon = "FlagCheckered")]
        private void changeStatus()
        {
            UriQuery viewParameter = new UriQuery();
            // Passes the model's runtime type as an assembly-qualified name along with the id.
            // Such a name can be turned back into the type with Type.GetType.
            viewParameter.Add("type", this.Model.GetType().AssemblyQualifiedName);
            viewParameter.Add("id", this.Model.Id.ToString());
            this.NavigationService.RequestNavigateAction(typeof(Grassland.Applications.DocumentStatusChangeV), viewParameter);
        }

        public bool canChangeStatus()
        {
            // Depends only on the permission, so the status can be changed whatever its current
            // value.
            return EnableChangeStatus;
        }
        #endregion

        #region reject
        // Button reject 
        [AutoCommand]
        [GrasslandActionTab("reject", GroupName = "Operation", Icon = "Flag", Color = "#CD5C5C")]
        private void reject()
        {
            // Unlike Cancel, this saves at once without asking for confirmation.
            this.Model.Status = Grassland.Enterprise.Domain.QuotationStatus.Rejected;
            SaveOperation();
        }
        /// <summary>
        /// Example: a Draft quotation gives false even with the permission. An Approved one gives
        /// true when EnableReject is set.
        /// </summary>
        public bool canReject()
        {
            // Reject is allowed only after the Entry stage, and only while the quotation is not
            // Rejected or Converted.
            return (this.EnableReject && this.Model.Status != Grassland.Enterprise.Domain.QuotationStatus.Converted )&& this.Model.Status != Grassland.Enterprise.Domain.QuotationStatus.Rejected && this.Model.Status !=  Grassland.Enterprise.Domain.QuotationStatus.Draft && this.Model.Status != Grassland.Enterprise.Domain.QuotationStatus.Converted;
        }
        #endregion

        #region approve
        // Button approve 
        [AutoCommand]
        [GrasslandActionTab("approve", GroupName = "Operation", Icon = "Flag", Color = "LimeGreen")]
        private void approve()
        {
            // Saves at once, with no confirmation.
            this.Model.Status = Grassland.Enterprise.Domain.QuotationStatus.Approved;
            SaveOperation();
        }
        public bool canApprove()
        {
            // Blocks Converted, Approved and Draft. So a Rejected quotation can be approved again
            // when EnableApprove is true.
            return this.EnableApprove && this.Model.Status != Grassland.Enterprise.Domain.QuotationStatus.Converted && this.Model.Status != Grassland.Enterprise.Domain.QuotationStatus.Approved && this.Model.Status != Grassland.Enterprise.Domain.QuotationStatus.Draft && this.Model.Status != Grassland.Enterprise.Domain.QuotationStatus.Converted;
        }
        #endregion
    }
}
