/*
 * Drives the sales order screens: a list view model that sets up the grid and filters by status,
 * an empty ribbon action view, and an action view model whose commands open related screens. The
 * list model reads an "archive" flag from each navigation and uses it in processQuery to pick
 * between open orders and canceled or closed ones. The action model sets its permission flags
 * once, in its constructor. Its can* methods check those flags and, for cancel and payment
 * changes, the current Model's status and creation date against configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Grassland.Applications;
using Microsoft.Practices.Prism.Regions;
using Grassland.Infrastructure;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Applications;
using Grassland.Foundation.DTO;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using AutoMapper;
using Microsoft.Practices.Prism.Logging;
using Grassland.Foundation;
using Grassland.Domain;
using Microsoft.Practices.ServiceLocation;
using System.Windows;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.ViewModel;
using System.Reactive.Linq;
using ObsaLin.Common;
using Aviad.WPF.Controls;
using GarbeZo.Common;
using Grassland.Enterprise.Common;
using Grassland.Declarative;
using System.Windows.Input;
using Microsoft.Practices.Prism.Interactivity;
using ObsaLin.Applications;
using Grassland.Enterprise.Business;
using System.Data;
using Microsoft.Practices.Unity;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Grid list of sales orders; SalesOrderV and SalesOrderActionV are handed to the base as the
    /// view types it works with.
    /// </summary>
    [AutoCommands]
    public class SalesOrderListVM : ListVM<SalesOrder>
    {
        public SalesOrderListVM(IEventAggregator eventService, IConfigurationManager configurationManager)
            : base(typeof(SalesOrderV),null,typeof(SalesOrderActionV))
        {
            EnableManage = false;
            // The document number column renders as a link bound to ViewCommand, and the customer
            // name links to ViewCustomerCommand.
            this.SetColumn(x => x.Document.DocumentId, "Document", true, 0, null, null, null, DataGridColumnHelper.GenerateLink("Sales Order", "Document.DocumentId", "ViewCommand", 100))
                .SetColumn(x => x.Document.Date, "Date", true, 80)
                .SetColumn(x => x.Currency.Total, "Amount", false, 70, null, null, null, null, "C")
                .SetColumn(x => x.CustomerName, "Customer", true, 0, null, null, null, DataGridColumnHelper.GenerateLink("Customer", "CustomerName", "ViewCustomerCommand"))
                .SetColumn(x => x.CustomerPhone, "Contact", true, 90)
                .SetColumn(x => x.CustomerEmail, "Email", true, 120);
            // The Branch column is added only when branch listing is enabled, so it sits between
            // Email and Status only in that case.
            if (configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Branch.EnableList))
            {
                this.SetColumn(x => x.Branch.Name, "Branch", true, 150);
            }
            this.SetColumn(x => x.Status, "Status", true, 80)
                .SetColumn(x => x.LinkDocuments, null, false)
                .SetColumn(x => x.Audit.UpdatedDate, null, false,0,null,null,null, DataGridColumnHelper.GenerateRelativeTime("Last Update", "Audit.UpdatedDate", 120));
        }

        [AutoCommand]
        void ViewCustomer(SalesOrder item) 
        {
            // A null item, such as no row selected, does nothing.
            if(item == null)
            {
                return;
            }
            var param = new UriQuery();
            // Reads CustomerId.Value directly; canViewCustomer keeps the command disabled when the
            // order has no customer id.
            param.Add("id", item.CustomerId.Value.ToString());
            NavigationService.RequestNavigateAction(typeof(CustomerV), param);
        }

        /// <summary>
        /// Enables the customer link only for a non-null item whose CustomerId has a value.
        /// </summary>
        bool canViewCustomer(SalesOrder item)
        {
            if(item != null)
            {
                return item.CustomerId.HasValue;
            }
            return false;
        }

        /// <summary>
        /// Set by OnNavigatedTo and read by processQuery; false, the default, lists open orders.
        /// </summary>
        bool archive = false;
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            if (navigationContext != null)
            {
                // Any value other than "archive", including a missing one, clears the flag, while
                // a null context leaves the previous value as it was.
                string param = navigationContext.Parameters["archive"];
                if (param == "archive")
                {
                    archive = true;
                }
                else
                {
                    archive = false;
                }
            }
        }

        protected override QueryModel processQuery(QueryModel model)
        {
            var q = base.processQuery(model);
            // Assigns a new array, so any includes set by the base query are replaced by these
            // three.
            q.Includes = new string[] { "CashBills", "Invoices" ,"Branch"};
            if (archive)
            {
                // Archive view: the two status conditions are joined with a plain " OR " string
                // and no extra parentheses.
                q.AdditionalPredicate =
                    ObsaLin.Common.DocumentStatusQuery.Generate(SalesOrderStatus.Canceled) +
                    " OR " +
                    ObsaLin.Common.DocumentStatusQuery.Generate(SalesOrderStatus.Closed);
            }
            else
            {

                // Default view shows only orders whose status is Open.
                q.AdditionalPredicate =
                    ObsaLin.Common.DocumentStatusQuery.Generate(SalesOrderStatus.Open);
            }
            return q;
        }
    }

    /// <summary>
    /// Places the sales order actions in a contextual ribbon tab titled "Sales Order".
    /// </summary>
    [RibbonContextual("Sales Order", "tomato")]
    public class SalesOrderActionV : ActionV
    {
        public SalesOrderActionV()
            : base()
        {
        }
    }

    /// <summary>
    /// Ribbon actions for the selected sales order (Model); every command acts on that one order.
    /// </summary>
    [AutoCommands]
    public class SalesOrderActionVM : ActionVM<SalesOrder>
    {
        private Grassland.Infrastructure.DelegateCommand editCommand;
        private List<DocumentTemplate> printTemplates;
        public SalesOrderActionVM(IConfigurationManager configurationManager, IServiceBase<DocumentTemplate> templates
            ,IGrasslandSecurityGuard secGuard)
            : base()
        {
            DocumentTemplates = templates;
            // With template selection off, every split action becomes a plain button, so print no
            // longer offers its PrintTemplates dropdown.
            if(!configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Template.TemplateSelection))
            {
                ActionGroups.ForEach(x =>
                {
                    x.Actions.Where(y => y.Split).ToList().ForEach(y => y.Split = false);
                });
            }
            // Permissions are checked once here; later rule changes do not reach an existing
            // instance. Changing payment uses the same Update rule as editing.
            EnableEdit = secGuard.Authorized(RuleSet<CRMAuthorizationRules>
                .Rule(x => x.SalesOrder.Update));
            EnableChangeStatus = secGuard.Authorized(RuleSet<CRMAuthorizationRules>
                .Rule(x => x.SalesOrder.Process.ChangeStatus));
            EnableCancel = secGuard.Authorized(RuleSet<CRMAuthorizationRules>
                .Rule(x => x.SalesOrder.Process.Cancel));
            EnableChangePayment = secGuard.Authorized(RuleSet<CRMAuthorizationRules>
                .Rule(x => x.SalesOrder.Update));
        }

        /// <summary>
        /// Filled by Unity property injection after construction, so the constructor uses its own
        /// parameter, and only the getters below use this property.
        /// </summary>
        [DependencyAttribute]
        public IConfigurationManager ConfigurationManager { get; set; }

        public IServiceBase<DocumentTemplate> DocumentTemplates
        {
            get;
            set;
        }

        public bool EnableEdit{get;set;}

        public bool EnableChangeStatus { get; set; }

        public bool EnableCancel { get; set; }

        public bool EnableChangePayment { get; set; }

        /// <summary>
        /// Reads configuration on every access, so cancel checks follow the current setting.
        /// </summary>
        public bool canVoidSameDay
        {
            get { return ConfigurationManager.Set<CRMConfiguration>().Get(x => x.SalesOrder.VoidForSameDayOnly); }
        }

        public bool canChangePaymemntSameDay
        {
            get { return ConfigurationManager.Set<CRMConfiguration>().Get(x => x.SalesOrder.ChangePaymentForSameDayOnly); }
        }

        // ViewModel Proxy Methods

        public ICommand EditCommand
        {
            get
            {
                // Created on first access and reused after that; CanEdit only echoes EnableEdit
                // and does not look at Model.
                return editCommand ?? (editCommand = new DelegateCommand(Edit, CanEdit));
            }
        }

        void Edit()
        {
            UriQuery param = new UriQuery();
            param.Add("id", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(SalesOrderEditV), param);
        }

        bool CanEdit()
        {
            return EnableEdit;
        }

        // Custom Methods

        [GrasslandActionTab("print", GroupName = "View", Icon = "Print",Color="DarkGray",SplitOptions="PrintTemplates")]
        [AutoCommand]
        void print()
        {
            // Prints with no template set, while SplitPrint adds the chosen one.
            DocumentViewData param = new DocumentViewData();
            param.Data.Id = Model.Id;
            param.DocumentName = Model.Document.DocumentId;
            NavigationService.RequestDocument(typeof(SalesOrder), param);
        }

        /// <summary>
        /// Loaded once with a query filter on DocumentType and cached for the life of this
        /// instance.
        /// </summary>
        public List<DocumentTemplate> PrintTemplates { get { return printTemplates ?? (printTemplates = DocumentTemplates.GetCollection("it.DocumentType = 'SalesOrder'").ToList()); } }

        [AutoCommand]
        void SplitPrint(DocumentTemplate documentTemplate)
        {
            // Reloads the template by id from the service instead of using the instance passed in
            // from the dropdown.
            documentTemplate = DocumentTemplates.GetItem(documentTemplate.Id.ToString());
            if (Model != null)
            {
                var param = new DocumentViewData();
                param.Data.Id = Model.Id;
                param.DocumentName = Model.Document.DocumentId;
                param.Data.Template = documentTemplate;
                NavigationService.RequestDocument(typeof(SalesOrder), param);
            }
        }


        [AutoCommand, GrasslandActionTab("View", GroupName = "View", Icon = "FileTextOutline", Color = "CornFlowerBlue")]
        void View()
        {
            UriQuery param = new UriQuery();
            param.Add("id", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(SalesOrderV), param);
        }

        [AutoCommand, GrasslandActionTab("changeStatus", GroupName = "Operation", Icon = "FlagCheckered")]
        void changeStatus()
        {
            var param = new UriQuery();
            // The assembly-qualified type name goes in the query, so the status change screen can
            // tell which document type the id refers to.
            param.Add("type", Model.GetType().AssemblyQualifiedName);
            param.Add("id", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(DocumentStatusChangeV), param);
        }

        public bool canChangeStatus()
        {
            return EnableChangeStatus;
        }

        /// <summary>
        /// Requires permission and a status other than Canceled, and may also require the order to
        /// be created today.
        /// </summary>
        bool canCancel()
        {
            if (!EnableCancel)
            {
                return false;
            }
            if (Model.Status == SalesOrderStatus.Canceled)
            {
                return false;
            }
            // DateTime.Today is midnight, so with same-day voiding on, an order created today at
            // 09:00 passes, while one created yesterday at 23:59 or exactly at midnight fails,
            // since the comparison is strict.
            return canVoidSameDay ? Model.Audit.CreatedDate > DateTime.Today : true;
        }

        [AutoCommand, GrasslandActionTab("Cancel", GroupName = "Operation", Icon = "Times", Color = "#ea5238")]
        void Cancel()
        {
            InteractionService.Raise(new Confirmation()
            {
                Title = "Cancel Confirmation",
                Content = string.Format("Are you sure you want to cancel {0}?", ItemIdentifier(Model))
            }, cf =>
            {
                // The callback runs for both answers; nothing changes unless the user confirmed.
                if ((cf as Confirmation).Confirmed)
                {
                    // Status is set before saving so that SaveOperation stores the canceled state;
                    // the success message is shown after the save.
                    Model.Status = SalesOrderStatus.Canceled;
                    SaveOperation();
                    var notif = NotificationExtension.Convert(Model, SalesOrderStatus.Canceled);
                    InteractionService.Success(notif.Content.ToString(), notif.Title.ToString());
                }
            });
        }

        [AutoCommand, GrasslandActionTab("changePayment", GroupName = "Operation", Icon = "Money", Color = "MediumSeaGreen")]
        void changePayment()
        {
            UriQuery param = new UriQuery();
            param.Add("id", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(SalesOrderChangePaymentV), param);
        }

        /// <summary>
        /// Same rules as canCancel but with its own permission flag and its own same-day setting.
        /// </summary>
        bool canChangePayment()
        {
            if (!EnableChangePayment)
            {
                return false;
            }
            if (Model.Status == SalesOrderStatus.Canceled)
            {
                return false;
            }
            // Example: with ChangePaymentForSameDayOnly on, an order created today at 14:00 can
            // have its payment changed, but one created yesterday cannot.
            return canChangePaymemntSameDay ? Model.Audit.CreatedDate > DateTime.Today : true;
        }
    }
}
