/*
 * Backs a form for editing a customer's credit limit, kept in the customer's Dynamic property bag
 * under the key "CreditLimit" rather than in a typed field. The host must pass a Customer through
 * SetModel before CreditLimit is read or written, because both accessors go through that model.
 * Edit rights are checked once, in the constructor, against the customer-limit update rule.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Prism.ViewModel;
using System.ComponentModel.DataAnnotations;

namespace ObsaLin.Applications
{
    public class CreditLimitVM : NotificationObject,IFormExtension
    {
        private IGrasslandSecurityGuard guard;

        public CreditLimitVM(IGrasslandSecurityGuard secGuard)
        {
            guard = secGuard;
            // Checked only here, so a change in the user's rights later on does not change CanEdit
            // for this instance.
            CanEdit = secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.Customer.CustomerLimit.Update));
        }

        public bool CanEdit { get; set; }

        public bool ViewOnly 
        {
            get 
            {
                return !CanEdit;
            }
        }

        public string ViewName
        {
            get { return "Credit Limit"; }
        }

        [UIHint("Currency")]
        public decimal CreditLimit
        {
            get
            {
                // Dereferences model, so reading this before SetModel has been given a Customer
                // fails.
                return GrasslandDynamicHelper.GetProperty<decimal>(this.model.Dynamic, "CreditLimit");
            }
            set 
            {
                GrasslandDynamicHelper.SetProperty(this.model.Dynamic, "CreditLimit", value);
                RaisePropertyChanged(() => CreditLimit);
            }
        }
        private Customer model;
        public void SetModel<T>(T model)
        {

            // Any other type is ignored and the previous customer stays in place.
            if (model is Customer)
            {
                this.model = model as Customer;
            }

            // Raised on every call, even for a non-Customer argument, so bound views re-read the
            // limit.
            RaisePropertyChanged(() => CreditLimit);

        }

        public void SavingModel<T>(T model)
        {

        }

        public void ModelSaved<T>(T model)
        {
        }
    }

}
