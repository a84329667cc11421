/*
 * Form extension that edits a product's commission. SetModel reads the rate and an absolute flag
 * from the product's dynamic properties into CommissionRate and CommissionType. SavingModel writes
 * both back onto the product passed to it.
 */
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using Grassland.Infrastructure;
using System.Windows;
using System.Windows.Controls;
using ObsaLin.Common;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Events;
using Grassland.Enterprise.Common;
using Grassland.Foundation;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Applications;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace Grassland.Enterprise.Applications
{
    public class ProductCommissionVM : NotificationObject, IFormExtension
    {
        public string ViewName
        {
            get
            {
                return "Commission";
            }
        }

        /// <summary>
        /// Auto properties raise no change notifications on their own, so SetModel raises them
        /// after loading values.
        /// </summary>
        public double CommissionRate { set; get; }

        public CommissionType CommissionType { set; get; }

        Product model;
        public Product Model {
            get
            {
                return model;
            }
            set
            {
                model = value;
                this.RaisePropertyChanged(() => Model);
            }
        }

        public void ModelSaved<T>(T model)
        {
            
        }

        public void SavingModel<T>(T model)
        {
            // The as cast gives null for anything that is not an Enterprise Product.
            var m = model as Grassland.Enterprise.Domain.Product;

            m.Dynamic.SetProperty("CommissionRate", CommissionRate);
            // CommissionType is stored as a boolean: true only for Absolute, so Percentage or any
            // other type saves false.
            m.Dynamic.SetProperty("CommissionAbsolute", CommissionType == CommissionType.Absolute);
            
        }

        public void SetModel<T>(T model)
        {
            Model = model as Grassland.Enterprise.Domain.Product;
            CommissionRate = Model.Dynamic.GetProperty<double>("CommissionRate");
            // The stored flag maps back as true to Absolute and false to Percentage.
            CommissionType = Model.Dynamic.GetProperty<bool>("CommissionAbsolute") ? Enterprise.Applications.CommissionType.Absolute : Enterprise.Applications.CommissionType.Percentage;
            this.RaisePropertyChanged(() => CommissionRate);
            this.RaisePropertyChanged(() => CommissionType);
        }
    }
}
