/*
 * Adds a tax code field to a product form. The host passes the form's model through SetModel, and
 * TaxCode reads and writes that Product's TaxCode directly, while the save hooks do nothing.
 */
using System.ComponentModel.DataAnnotations;
using Grassland.Applications;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure.Navigation;
using Grassland.Declarative;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;

namespace Grassland.Enterprise.Applications
{
    [QuickPropertyChanged]
    public class ProductTaxCodeVM : NotificationObject, IFormExtension
    {
        [RaiseChanged]
        public Product Model { get; set; }
        /// <summary>
        /// StringLength caps the code at 8 characters for validation; with no Model the property
        /// reads as empty and writes are dropped.
        /// </summary>
        [StringLength(8)]
        public string TaxCode
        {
            get
            {
                if (Model != null)
                    return Model.TaxCode;
                else
                    return string.Empty;
            }
            set
            {
                if (Model != null)
                    Model.TaxCode = value;
            }
        }

        #region IFormExtension
        public void ModelSaved<T>(T model)
        {
        }

        public void SavingModel<T>(T model)
        {
        }

        public void SetModel<T>(T model)
        {
            // A model of any other type is ignored, leaving the current Model unchanged.
            if (model is Product)
                Model = model as Product;
        }
        #endregion IFormExtension

        public string ViewName
        {
            get
            {
                return "Tax Code";
            }
        }


        public virtual void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }
    }
}
