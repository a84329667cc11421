/*
 * View model for a customer's seed quotations. It edits a Customer and holds quotation inputs:
 * remark, payment term with a numeric value, and contact person. Each input has a matching Enable
 * flag, and every setter raises its own change notification for the bindings. The model is kept
 * current by listening for RefreshEvent<Customer>: when the refreshed customer is the one being
 * edited, it is fetched again. After a successful save, SeedUpdate<Customer> is published with the
 * saved model so other listeners can react.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using System.Windows;

namespace ObsaLin.Applications
{
    public class CustomerSeedQuotationsVM : GrasslandEditVM<Customer>
    {
        #region - Constructor -
        public CustomerSeedQuotationsVM(IEventAggregator eventService)
        {
            // The subscription is made once, when the object is built, so every refresh event
            // published later reaches this instance.
            eventService.GetEvent<RefreshEvent<Customer>>().Subscribe(customerRefreshed);
        }

        private void customerRefreshed(Customer item)
        {
            // Events for other customers, or events that arrive before any model is loaded, are
            // ignored. Only a matching Id reloads the model from Service by its string form.
            if (Model != null && Model.Id == item.Id)
            {
                Model = Service.GetItem(item.Id.ToString());
            }
        }
        #endregion

        #region - Properties - 
        public override string ViewName
        {
            get
            {
                // Reads Model.Name, so the title depends on a model being loaded.
                return string.Format("Quotations for {0}", Model.Name);
            }
        }

        string remark;
        [DataTypeAttribute(DataType.MultilineText)]
        [System.ComponentModel.DisplayName("Remark for Quotation")]
        public string Remark
        {
            get { return remark; }
            set
            {
                remark = value;

                RaisePropertyChanged(() => Remark);
            }
        }

        bool enableRemark;
        public bool EnableRemark
        {
            get { return enableRemark; }
            set
            {
                enableRemark = value;
                RaisePropertyChanged(() => EnableRemark);
            }
        }
        [System.ComponentModel.DisplayName("Payment Term")]
        public QuotationPaymentTerm QuotationTerm
        {
            get { return quotationTerm; }
            set
            {
                quotationTerm = value;

                RaisePropertyChanged(() => QuotationTerm);
            }
        }
        QuotationPaymentTerm quotationTerm;
        [System.ComponentModel.DisplayName("Term Value")]
        public int QuotationTermsParameter
        {
            get { return quotationTermsParameter; }
            set
            {
                quotationTermsParameter = value;

                RaisePropertyChanged(() => QuotationTermsParameter);
            }
        }
        int quotationTermsParameter;
        bool enablePayment;
        public bool EnablePayment
        {
            get { return enablePayment; }
            set
            {
                enablePayment = value;
                RaisePropertyChanged(() => EnablePayment);
            }
        }
        string contactPerson;
        [System.ComponentModel.DisplayName("Contact Person")]
        public string ContactPerson
        {
            get { return contactPerson; }
            set
            {
                contactPerson = value;

                RaisePropertyChanged(() => ContactPerson);
            }
        }
        bool enableContactPerson;
        public bool EnableContactPerson
        {
            get { return enableContactPerson; }
            set
            {
                enableContactPerson = value;
                RaisePropertyChanged(() => EnableContactPerson);
            }
        }


        /// <summary>
        /// Built from the QuotationPaymentTerm enum type on every read. The result maps enum values
        /// to their description text for the payment-term picker.
        /// </summary>
        public Dictionary<object, string> QuotationTermList
        {
            get
            {
                return typeof(QuotationPaymentTerm).GetValueDescription();
            }
        }
        #endregion

        #region - Methods -
        protected override bool preSave(out bool isNew)
        {
            return base.preSave(out isNew);
        }

        /// <summary>
        /// The update is published only when the base save reports success, so a failed save leaves
        /// other listeners untouched.
        /// </summary>
        protected override bool postSave(Task<Customer> task, bool isNew)
        {
            var result = base.postSave(task, isNew);
            if (result)
            {
                // The event carries the current Model after the save.
                EventService.GetEvent<SeedUpdate<Customer>>().Publish(Model);
            }
            return result;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
        }
        #endregion
    }
}
