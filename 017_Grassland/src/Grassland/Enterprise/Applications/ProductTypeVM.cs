/*
 * Edits a Product's kind as a set of ProductType flags behind a form. SetModel reads the product's
 * flags into a Physical/Service choice and five checkbox booleans. SavingModel writes those
 * choices back into the Type of the product it is given, setting or clearing one bit at a time.
 * The Enable* booleans are read from enterprise configuration once, at construction. If the
 * configured StandardProductType is 0, the constructor also preselects Physical or Service from
 * the configured default type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Common;

namespace Grassland.Enterprise.Applications
{
    public class ProductTypeVM : NotificationObject,IFormExtension
    {
        /// <summary>
        /// Backing field for Type. SavingModel switches on this field directly.
        /// </summary>
        ProductTypeSelection type;
        Product model;
        public bool EnableSerialTracking { get; set; }
        public bool EnableContinuous { get; set; }
        public bool EnableMaterial { get; set; }
        public bool EnableLabel { get; set; }

        public ProductTypeVM(IConfigurationManager configurationManager)
        {
            // The four Enable* values are read once here. SetModel and SavingModel do not consult
            // them.
            EnableSerialTracking = configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Product.SerialTracking);
            EnableContinuous = configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Product.EnableContinuousProductType);
            EnableMaterial = configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Product.EnableMaterialProductType);
            EnableLabel= configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Product.EnableLabel);
            // A default is preselected only when StandardProductType is 0. Otherwise Type keeps
            // its enum default until SetModel runs.
            if (configurationManager.Set<EnterpriseConfiguration>().Get<int>(x => x.Product.StandardProductType) == 0)
            {
                var p = configurationManager.Set<EnterpriseConfiguration>().Get<ProductType>(x => x.Product.DefaultProductType);
                // HasFlag is true when all bits of Physical are set in p. So a default that
                // carries both Physical and Service still selects Physical here.
                if (p.HasFlag(ProductType.Physical))
                {
                    Type = ProductTypeSelection.Physical;
                }
                else
                {
                    Type = ProductTypeSelection.Service;
                }
            }

        }
        public string ViewName
        {
            get { return "Type"; }
        }
        public ProductTypeSelection Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
                // Raising the change lets a bound view pick up the new selection.
                RaisePropertyChanged(() => Type);
            }
        }
        public Product Model
        {
            get { return model; }
            set
            {
                model = value;
                RaisePropertyChanged(() => Model);
            }
        }
        /// <summary>
        /// These five options are plain auto-properties. They raise no change notification of their
        /// own when SetModel assigns them.
        /// </summary>
        public bool Unique { get; set; }
        public bool SerialTracking { get; set; }
        public bool Continuous { get; set; }
        public bool Material { get; set; }
        public bool Label { get; set; }
        public Dictionary<object, string> TypeList
        {
            get
            {
                // Each read calls GetValueDescription again on the ProductTypeSelection enum.
                return typeof(ProductTypeSelection).GetValueDescription(null);
            }
        }
        public void SetModel<T>(T model)
        {
            // Model is assigned first because the lines below derive every option from Model.Type.
            Model = model as Product;
            // Service takes precedence: a product with both Service and Physical bits loads as
            // Service, and one with neither loads as Physical.
            Type = Model.Type.HasFlag(ProductType.Service) ? ProductTypeSelection.Service : ProductTypeSelection.Physical;
            Unique = Model.Type.HasFlag(ProductType.Unique);
            SerialTracking = Model.Type.HasFlag(ProductType.SerialTracking);
            Continuous = Model.Type.HasFlag(ProductType.Continuous);
            Material = Model.Type.HasFlag(ProductType.Material);
            Label = Model.Type.HasFlag(ProductType.Label);

        }
        public void SavingModel<T>(T model)
        {
            var product = model as Product;
            // Only the bits named below are touched, so any other ProductType bits on the product
            // keep their value.
            switch (type)
            {
                case ProductTypeSelection.Physical:
                    product.Type |= ProductType.Physical;
                    product.Type &= ~ProductType.Service;
                    break;
                case ProductTypeSelection.Service:
                    product.Type &= ~ProductType.Physical;
                    product.Type |= ProductType.Service;
                    // SerialTracking is cleared here for Service, and the check below clears it
                    // again for any non-Physical selection.
                    product.Type &= ~ProductType.SerialTracking;
                    break;
            }
            // Unique and Material are kept for either selection, while SerialTracking, Continuous
            // and Label survive only for Physical. For example, Service with SerialTracking and
            // Label ticked saves with both bits cleared.
            if (Unique)
            {
                product.Type |= ProductType.Unique;
            }
            else
            {
                product.Type &= ~ProductType.Unique;
            }
            if (SerialTracking && type == ProductTypeSelection.Physical)
            {
                product.Type |= ProductType.SerialTracking;
            }
            else
            {
                product.Type &= ~ProductType.SerialTracking;
            }

            if (Continuous && type == ProductTypeSelection.Physical)
            {
                product.Type |= ProductType.Continuous;
            }
            else
            {
                product.Type &= ~ProductType.Continuous;
            }

            if (Material)
            {
                product.Type |= ProductType.Material;
            }
            else
            {
                product.Type &= ~ProductType.Material;
            }

            if (Label && type == ProductTypeSelection.Physical)
            {
                product.Type |= ProductType.Label;
            }
            else
            {
                product.Type &= ~ProductType.Label;
            }

        }
        /// <summary>
        /// Nothing is done after the product is saved.
        /// </summary>
        public void ModelSaved<T>(T model)
        {
        }
    }
}
