/*
 * Edits per-customer invoice settings on a Customer model: a remark, a payment term with a numeric
 * term value, a standard remark, a contact person and a delivery-note flag, plus enable flags.
 * Every setter stores the value and raises a property change. The constructor subscribes to
 * RefreshEvent<Customer>, and a refresh for the customer being edited reloads the model from the
 * service. Saving goes through the base preSave, saving and postSave steps unchanged, and after a
 * successful save SeedUpdate<Customer> is published with the current model.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;

namespace ObsaLin.Applications
{
    public class InvoiceforCustomerVM : GrasslandEditVM<Customer>
    {
        string remark;

        [DisplayName("Remark for Invoice"), DataType(DataType.MultilineText)]
        public string Remark
        {
            get { return remark; }
            set { remark = value; RaisePropertyChanged(() => Remark); }

        }

        bool enableRemark;
        public bool EnableRemark
        {
            get { return enableRemark; }
            set { enableRemark = value; RaisePropertyChanged(() => EnableRemark); }

        }


        InvoicePaymentTerm invoiceTerm;
        [DisplayName("Payment Term")]
        public InvoicePaymentTerm InvoiceTerm
        {
            get { return invoiceTerm; }
            set { invoiceTerm = value; RaisePropertyChanged(() => InvoiceTerm); }

        }

        int invoiceTermsParameter;

        [DisplayName("Term Value")]
        public int InvoiceTermsParameter
        {
            get { return invoiceTermsParameter; }
            set { invoiceTermsParameter = value; RaisePropertyChanged(() => InvoiceTermsParameter); }

        }

        bool enablePayment;
        public bool EnablePayment
        {
            get { return enablePayment; }
            set { enablePayment = value; RaisePropertyChanged(() => EnablePayment); }

        }
        bool enableStandardRemark;
        public bool EnableStandardRemark
        {
            get { return enableStandardRemark; }
            set { enableStandardRemark = value; RaisePropertyChanged(() => EnableStandardRemark); }

        }

        string standardRemark;
        [DataType(DataType.MultilineText)]
        public string StandardRemark
        {
            get { return standardRemark; }
            set { standardRemark = value; RaisePropertyChanged(() => StandardRemark); }

        }

        string contactPerson;
        [DisplayName("Contact Person")]
        public string ContactPerson
        {
            get { return contactPerson; }
            set { contactPerson = value; RaisePropertyChanged(() => ContactPerson); }

        }

        bool enableContactPerson;
        public bool EnableContactPerson
        {
            get { return enableContactPerson; }
            set { enableContactPerson = value; RaisePropertyChanged(() => EnableContactPerson); }

        }

        /// <summary>
        /// Recomputed on every read by calling GetValueDescription on the InvoicePaymentTerm enum
        /// type, so it always reflects that enum's current members; keys are typed as Object.
        /// </summary>
        public Dictionary<Object, string> InvoiceTermList
        {
            get
            {
                return typeof(InvoicePaymentTerm).GetValueDescription();
            }
        }
        bool issueDeliveryNote;
        public bool IssueDeliveryNote
        {
            get { return issueDeliveryNote; }
            set { issueDeliveryNote = value; RaisePropertyChanged(() => IssueDeliveryNote); }
        }
        /// <summary>
        /// The event service is only used here to subscribe; it is not passed to a base
        /// constructor. Saves later publish through the base class's EventService.
        /// </summary>
        public InvoiceforCustomerVM(IEventAggregator eventService)
        {
            eventService.GetEvent<RefreshEvent<Customer>>().Subscribe(customerRefreshed);
        }

        /// <summary>
        /// A refresh is matched by Id. With Model Id 7, a refresh for customer 7 calls
        /// Service.GetItem("7") and replaces Model; refreshes for other Ids, or any refresh while
        /// no Model is loaded, change nothing.
        /// </summary>
        private void customerRefreshed(Customer item)
        {
            if (this.Model != null && this.Model.Id == item.Id)
            {
                Model = this.Service.GetItem(item.Id.ToString());
            }
        }

        /// <summary>
        /// Both preSave and saving forward to the base class without change, so save behaviour is
        /// whatever the base defines.
        /// </summary>
        protected override bool preSave(out bool isNew)
        {
            return base.preSave(out isNew);


        }
        protected override Customer saving(Customer model)
        {
            return base.saving(model);
        }

        /// <summary>
        /// The base result is checked first: only a true result publishes SeedUpdate with
        /// this.Model, and the same flag is returned either way.
        /// </summary>
        protected override bool postSave(System.Threading.Tasks.Task<Customer> task, bool isNew)
        {
            var result = base.postSave(task, isNew);
            if (result)
            {
                this.EventService.GetEvent<SeedUpdate<Customer>>().Publish(this.Model);
            }
            return result;
        }

        /// <summary>
        /// string.Format with no arguments returns the literal text, so the title is always
        /// "Invoices Seed".
        /// </summary>
        public override string ViewName
        {
            get { return string.Format("Invoices Seed"); }
        }
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
        }
    }
}
