/*
 * Lets a form edit a customer's "CustomerCode" value, which is kept in the Customer's Dynamic
 * property bag rather than in a typed field. Through the form-extension hooks, SetModel loads the
 * value into CustomerCode, SavingModel writes it back before the save, and ModelSaved does
 * nothing.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Prism.ViewModel;

namespace ObsaLin.Applications
{
    [QuickPropertyChanged]
    public class CustomerCodeExtensionVM : NotificationObject, IFormExtension
    {
       

        public CustomerCodeExtensionVM()
        {

        }
        private Customer model;

        public Customer Model
        {
            get { return model; }
            set
            {
                model = value;
                RaisePropertyChanged(() => Model);
            }
        }

        [RaiseChanged]
        public string CustomerCode { get; set; }

        #region IFormExtension Members

        public string ViewName
        {
            get { return "Customer Code"; }
        }

        public void SetModel<T>(T model)
        {
            Model = model as Customer;
            CustomerCode = Model.Dynamic.GetProperty<string>("CustomerCode");
        }

        /// <summary>
        /// SetModel must have received a Customer first, because the write goes to the stored Model
        /// and not to the argument.
        /// </summary>
        public void SavingModel<T>(T model)
        {
            Model.Dynamic.SetProperty("CustomerCode", CustomerCode);
        }

        public void ModelSaved<T>(T model)
        {
        }

        #endregion
        public virtual void OnPropertyChanged(string propertyName){
            RaisePropertyChanged(propertyName);
		}
    }
}
