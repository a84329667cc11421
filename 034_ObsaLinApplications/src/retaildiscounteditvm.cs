/*
 * View model for editing one retail discount. It keeps the discount type in its own field and
 * derives from it which value input the view shows, rate or amount. modelRetrieved copies the
 * loaded model's type into Type, whose setter updates ShowRate and ShowAmount. preSave writes Type
 * back to the model before the base save logic runs. The two list properties supply the choices
 * for the type and target selectors.
 */
using Microsoft.Practices.Prism.Events;
using Grassland.Applications;
using Grassland.Enterprise.Business;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Declarative;
using System;
using Grassland;
using GarbeZo.Common;
using Grassland.Dynamics.Controls;
using System.Windows;

namespace ObsaLin.Applications
{
    public class RetailDiscountEditVM : GrasslandEditVM<RetailDiscount>
    {

        /// <summary>
        /// Calls GetValueDescription on the enum type on every read, so each binding gets a new
        /// dictionary of object keys and string texts.
        /// </summary>
        public System.Collections.Generic.Dictionary<object, string> DiscountTypeList
        {
            get
            {
                return typeof(RetailDiscountType).GetValueDescription(null);
            }
        }

        public System.Collections.Generic.Dictionary<object, string> DiscountTargetList
        {
            get
            {
                return typeof(RetailDiscountTarget).GetValueDescription(null);
            }
        }

        private RetailDiscountType type;
        public RetailDiscountType Type
        {
            get { return this.type; }
            set {
                this.type = value;
                this.RaisePropertyChanged(()=>this.Type);
                // Amount shows only the amount input, Percentage only the rate, and the two Any
                // types hide both; for example, switching from Amount to AnyPercentage turns
                // ShowAmount from true to false.
                switch (type)
                {
                    case RetailDiscountType.Amount:
                        this.ShowAmount = true;
                        this.ShowRate = false;
                        break;
                    case RetailDiscountType.Percentage:
                        this.ShowRate = true;
                        this.ShowAmount = false;
                        break;
                    case RetailDiscountType.AnyAmount:
                    case RetailDiscountType.AnyPercentage:
                        this.ShowRate = false;
                        this.ShowAmount = false;
                        break;
                    // Any other value shows the rate and leaves ShowAmount as it was.
                    default:
                        this.ShowRate = true;
                        break;
                }
            }
        }

        /// <summary>
        /// A stored discount is edited in its own type.
        /// </summary>
        protected override void modelRetrieved(Microsoft.Practices.Prism.UriQuery query)
        {
            // Going through the property rather than the field also sets the visibility flags for
            // the loaded type.
            this.Type = this.Model.Type;
        }

        protected override bool preSave(out bool isNew)
        {
            // Changes to Type stay in the view model until here, so the model receives them only
            // when saving.
            Model.Type = Type;
            return base.preSave(out isNew);
        }

        private bool showRate;
        public bool ShowRate
        {
            get { return showRate; }
            set {
                showRate = value;
                this.RaisePropertyChanged(() => this.ShowRate);
            }
        }

        private bool showAmount;
        public bool ShowAmount
        {
            get { return showAmount; }
            set
            {
                showAmount = value;
                this.RaisePropertyChanged(() => this.ShowAmount);
            }
        }
    }
}
