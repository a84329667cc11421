/*
 * Edit view model for a Customer record. The constructor builds a list of form extensions, based
 * on configuration flags and one authorization check. Model changes, saves and completed saves are
 * passed to each extension in list order. It also exposes payment-term fields stored as dynamic
 * extension values on the model, and fills in the "other" term from a confirmed PaymentTerm event.
 */
using AutoMapper;
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;

namespace ObsaLin.Applications
{
    public class CustomerEditVM : GrasslandEditVM<Customer>
    {
        /// <summary>
        /// Extensions that get every model change, save and completed save. List order is the order
        /// they are called in.
        /// </summary>
        private List<IFormExtension> formExtensions;

        public CustomerEditVM(IUnityContainer container,
            IEventAggregator eventService,
            ExtensionRegistry eFR,
             IConfigurationManager configurationManager,
            IGrasslandSecurityGuard secGuard,
            AttachmentsVM attachments, NoteVM note)

        {
            formExtensions = new List<IFormExtension>();
            eventService.GetEvent<SeedUpdate<Customer>>().Subscribe(seedUpdate);

            configurationManager.Set<CRMConfiguration>();

            formExtensions = new List<IFormExtension>();


            // The credit-limit extension needs both the configuration flag and the user passing
            // the CustomerLimit view rule. Insert(0) puts it first, ahead of any extension added
            // below.
            if (configurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Customer.EnableCustomerCreditLimit))
            {
                var ok = secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.Customer.CustomerLimit.View));
                if (ok)
                    formExtensions.Insert(0, new CreditLimitVM(secGuard));
            }

            // Attachments and customer-code extensions are resolved from the container and added
            // after the credit-limit one, in this order.
            if (configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Attachment.Enable))
                formExtensions.Add(container.Resolve<AttachmentsVM>());

            if (configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.TransactionExport.EnableCustomerCode))
                formExtensions.Add(container.Resolve<CustomerCodeExtensionVM>());
            
            // When a PaymentTerm is confirmed, its name is copied into OtherPaymentTerm through
            // paymentTermConfirmed.
            eventService.GetEvent<ItemConfirmEvent<PaymentTerm>>().Subscribe(paymentTermConfirmed);
        }

        private void seedUpdate(Customer item)
        {
        }


        /// <summary>
        /// Gives every extension the same model instance each time the base class reports a new
        /// model.
        /// </summary>
        protected override void onModelChanged(Customer model)
        {
            formExtensions.ForEach(x => x.SetModel<Customer>(model));
        }


        /// <summary>
        /// Pre-fills a new customer from the navigation query, using lowercase keys such as "name"
        /// and "phone".
        /// </summary>
        protected override void modelCreated(UriQuery query)
        {
            Model.Name = query["name"];
            Model.ContactPerson = query["contactperson"];
            Model.PhonePrimary = query["phone"];
            Model.Address = query["address"];
            Model.ShippingAddress = query["shippingaddress"];
        }

        /// <summary>
        /// Extensions are told about the save only when the base post-save returns true. That
        /// result is returned unchanged.
        /// </summary>
        protected override bool postSave(Task<Customer> task, bool isNew)
        {
            var v = base.postSave(task, isNew);

            if (v)
            {
                formExtensions.ForEach(x => x.ModelSaved<Customer>(Model));
            }
            return v;
        }

        protected override Customer saving(Customer model)
        {
            // Extensions run before base.saving, so anything they set on Model is already there
            // when the base class processes the save.
            formExtensions.ForEach(x => x.SavingModel<Customer>(Model));
            return base.saving(model);
        }

        public List<IFormExtension> FormExtensions { get { return formExtensions; } }

        /// <summary>
        /// False both when the list is null and when no extension qualified.
        /// </summary>
        public bool HasExtension { get { return formExtensions != null && formExtensions.Any(); } }


        private void paymentTermConfirmed(PaymentTerm item)
        {
            // Confirmations are ignored while HandleEvent is false.
            if (!HandleEvent)
                return;
            OtherPaymentTerm = item.Name;
        }

        /// <summary>
        /// Builds a fresh description map from the InvoicePaymentTerm enum on every read.
        /// </summary>
        public Dictionary<String, String> PaymentTermList { get { return typeof(InvoicePaymentTerm).GetDescription(); } }
        public InvoicePaymentTerm Term
        {
            // Returns the enum default when there is no Model or the dynamic data has no
            // "PaymentTerm" key, such as a customer whose term was never set.
            get { return Model == null || !GrasslandDynamicHelper.ContainsProperty(Model.Dynamic, "PaymentTerm") ? default(InvoicePaymentTerm) : (InvoicePaymentTerm)Model.Extension.PaymentTerm; }
            set
            {
                if (Model != null)
                {
                    Model.Extension.PaymentTerm = value;
                    // Choosing Others opens the PaymentTermsV window.
                    if (Model.Extension.PaymentTerm == InvoicePaymentTerm.Others)
                    {
                        NavigationService.RequestNavigateData(typeof(PaymentTermsV), DisplayMode.Window);
                    }
                }
                // Raised even when Model is null, so bindings still refresh.
                RaisePropertyChanged(() => Term);
            }
        }

        public DateTime? InvoiceTermsDueOnDate
        {
            // Null when the model or its "InvoiceTermsDueOnDate" entry is missing. Otherwise the
            // stored value is cast to DateTime?.
            get { return Model == null || !GrasslandDynamicHelper.ContainsProperty(Model.Dynamic, "InvoiceTermsDueOnDate") ? null : (DateTime?)Model.Extension.InvoiceTermsDueOnDate; }
            set
            {
                if (Model != null)
                    Model.Extension.InvoiceTermsDueOnDate = value;
                RaisePropertyChanged(() => InvoiceTermsDueOnDate);
            }
        }

        public int InvoiceTermsParameter
        {
            // Returns 0 when no value is stored, so bindings never see a missing entry.
            get { return Model == null || !GrasslandDynamicHelper.ContainsProperty(Model.Dynamic, "InvoiceTermsParameter") ? 0 : (int)Model.Extension.InvoiceTermsParameter; }
            set
            {
                if (Model != null)
                    Model.Extension.InvoiceTermsParameter = value;
                RaisePropertyChanged(() => InvoiceTermsParameter);
            }
        }

        public string OtherPaymentTerm
        {
            // Null until a value is written, for example by a confirmed PaymentTerm name.
            get { return Model == null || !GrasslandDynamicHelper.ContainsProperty(Model.Dynamic, "OtherPaymentTerm") ? null : (string)Model.Extension.OtherPaymentTerm; }
            set
            {
                if (Model != null)
                    Model.Extension.OtherPaymentTerm = value;
                RaisePropertyChanged(() => OtherPaymentTerm);
            }
        }
}
}
