/*
 * Supplies the cash bill screen's action tabs for printing, changing payment, cancelling and
 * exchanging a bill. The constructor reads the template setting and the authorization rules once
 * and stores the results as flags. The can-methods combine those flags with the bill's status and
 * creation date, and re-read the same-day settings on each call. The actions either issue
 * navigation or document requests carrying the bill's id, or ask for confirmation before they save
 * a status change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Unity;
using Grassland.Foundation;
using Grassland.Declarative;
using Grassland.Domain;
using Microsoft.Practices.Prism;
using Grassland.Enterprise.Common;
using ObsaLin.Common;

namespace ObsaLin.Applications
{
    [AutoCommandsAttribute]
    public class CashBillActionVM : ActionVM<CashBill>
    {
        public CashBillActionVM(
             IConfigurationManager configurationManager,
            IServiceBase<DocumentTemplate> templates,
            IGrasslandSecurityGuard secGuard
            )
        {
            DocumentTemplates = templates;
            // When template selection is off in the enterprise configuration, every action flagged
            // Split has the flag cleared, so no action offers split options.
            if (!configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Template.TemplateSelection))
            {
                ActionGroups.ForEach(x => x.Actions.Where(y => y.Split).ToList().ForEach(y => y.Split = false));
            }

            EnableVoid = secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.CashBill.Process.Cancel));
            // Exchange and change-payment both rest on the same Update rule, so a user holds
            // either both rights or neither.
            EnableExchange = secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.CashBill.Update));
            EnableChangePayment = secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.CashBill.Update));
            // This flag lets the same-day-only settings below be bypassed in both canChangePayment
            // and canCancel.
            AllowEditWithoutSameDayOnly = secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.CashBill.Process.EditWithoutSameDayOnly));

        }

        public IServiceBase<DocumentTemplate> DocumentTemplates { get; set; }

        /// <summary>
        /// This property is injected separately from the constructor parameter, and the same-day
        /// getters read this one, so it must be set before they are used.
        /// </summary>
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        public bool EnableVoid { get; set; }

        public bool EnableExchange { get; set; }

        public bool EnableChangePayment { get; set; }

        public bool AllowEditWithoutSameDayOnly { get; set; }
        public bool canVoidSameDay
        {
            get
            {
                // This is re-read from configuration on every access rather than cached like the
                // permission flags.
                return this.ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.CashBill.VoidForSameDayOnly);
            }
        }
        public bool canChangePaymemntSameDay
        {
            get
            {
                return this.ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.CashBill.ChangePaymentForSameDayOnly);
            }
        }

        [AutoCommand]
        [GrasslandActionTab("print", GroupName = "View", Icon = "Print", Color = "DarkGray", SplitOptions = "PrintTemplates")]
        private void print()
        {
            var documentData = new DocumentViewData();

            documentData.Data.Id = Model.Id;
            documentData.DocumentName = Model.Document.DocumentId;

            NavigationService.RequestDocument(typeof(CashBill), documentData);
        }

        private List<DocumentTemplate> printTemplates;
        public List<DocumentTemplate> PrintTemplates
        {
            get
            {
                // The template list is loaded on first access and then cached for the life of this
                // view model, so templates added later are not picked up.
                return printTemplates ?? (printTemplates = DocumentTemplates.GetCollection("it.DocumentType = 'CashBill'").ToList());
            }
        }

        [AutoCommand]
        private void SplitPrint(DocumentTemplate documentTemplate)
        {
            // The template is fetched again by id, so the instance the service returns replaces
            // the one passed in.
            documentTemplate = DocumentTemplates.GetItem(documentTemplate.Id.ToString());
            if (Model != null)
            {
                var documentData = new DocumentViewData();
                documentData.Data.Id = Model.Id;
                documentData.DocumentName = Model.Document.DocumentId;
                documentData.Data.Template = documentTemplate;
                NavigationService.RequestDocument(typeof(CashBill), documentData);
            }
        }

        [GrasslandActionTab("changePayment", GroupName = "Operation", Icon = "Money", Color = "MediumSeaGreen")]
        [AutoCommand]
        private void changePayment()
        {
            var p = new UriQuery();

            p.Add("id", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(CashBillChangePaymentV), p);
        }
        /// <summary>
        /// The checks run in order: permission, then cancelled status, then the same-day rule. For
        /// example, with same-day-only on and no override, a bill created yesterday gives Compare a
        /// negative result and returns false, while one created today gives 0 and returns true.
        /// </summary>
        private bool canChangePayment()
        {
            if (!EnableChangePayment)
            {
                return false;
            }
            if (Model.Status == CashBillStatus.Canceled)
            {
                return false;
            }
            if (canChangePaymemntSameDay)
            {
                if (AllowEditWithoutSameDayOnly)
                {
                    return true;
                }
                DateTime today = DateTime.Today;
                int result = DateTime.Compare(Model.Audit.CreatedDate.Date, today.Date);
                if ((result) < 0)
                {
                    return false;
                }
            }
            return true;
        }

        [GrasslandActionTab("cancel", GroupName = "Operation", Icon = "Times", Color = "#ea5238")]
        [AutoCommand]
        private void cancel()
        {
            // The bill is changed only inside the callback, and only when the user confirms.
            InteractionService.Raise(new Confirmation { Title = "Cancel Confirmation", Content = $"Are you sure you want to cancel {ItemIdentifier(Model)}?" }, cf =>
            {
                if ((cf as Confirmation).Confirmed)
                {
                    // The status is set before SaveOperation so that the save persists the
                    // cancellation.
                    Model.Status = CashBillStatus.Canceled;
                    SaveOperation();
                    var p = (Model as object).Convert(CashBillStatus.Canceled);
                    InteractionService.Info(p.Content.ToString(), p.Title);
                }
            });
        }
        /// <summary>
        /// Same shape as canChangePayment, but it uses the cancel permission and the
        /// VoidForSameDayOnly setting.
        /// </summary>
        private bool canCancel()
        {
            if (!EnableVoid)
            {
                return false;
            }
            if (Model.Status == CashBillStatus.Canceled)
            {
                return false;
            }
            if (canVoidSameDay)
            {
                if (AllowEditWithoutSameDayOnly)
                {
                    return true;
                }
                DateTime today = DateTime.Today;
                int result = DateTime.Compare(Model.Audit.CreatedDate.Date, today.Date);
                if ((result) < 0)
                {
                    return false;
                }
            }
            return true;
        }

        [AutoCommand]
        [GrasslandActionTab("exchange", GroupName = "Operation", Icon = "Refresh", Color = "#FF71D60B")]
        private void exchange()
        {
            // Exchange issues two navigations in turn: a new cash bill that swaps this one, then a
            // new credit note tied to this bill's id.
            var p = new UriQuery();

            p.Add("new", "new");
            p.Add("swap", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(CashBillEditV), p);

            var p1 = new UriQuery();

            p1.Add("cashBillId", Model.Id.ToString());
            p1.Add("new", "new");
            NavigationService.RequestNavigateAction(typeof(CreditNoteNewV), p1);

        }
        /// <summary>
        /// Unlike cancel and change-payment, exchange has no same-day restriction.
        /// </summary>
        private bool canExchange()
        {
            if (!EnableExchange)
            {
                return false;
            }
            if (Model.Status == CashBillStatus.Canceled)
            {
                return false;
            }
            return true;
        }
    }
}
