/*
 * Defines a retail discount as a persisted, serializable entity whose setters report changes. It
 * holds its labels, a percentage rate, a fixed amount, a sort position and its type and target
 * enums. Each setter reads the old value through the getter, stores the new one, then reports the
 * name, old value, assigned value and read-back value to NotificationAmender<RetailDiscount>. The
 * explicit INotifyPropertyChangedAmendment.NotifyPropertyChanged forwards prepared change
 * arguments to NotifyHelper.RaiseArgEvent. No method here computes a discount: Rate and Amount are
 * stored side by side, and nothing in this class chooses between them.
 */
namespace Grassland.Enterprise.Domain
{
    using Grassland.Domain;
    using Declarative;
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.Serialization;


    /// <summary>
    /// This class represents the object layer
    /// for the [RetailDiscount] table.
    /// </summary>
    [AutoDataContract, AutoNotifyPropertyChanged]
    [DataContract]
    public class RetailDiscount : GrasslandStandardEntity, INotifyPropertyChangedAmendment
    {
        private string name;

        /// <summary>
        /// The Display Description holds an example value only; it sets no default, and a new
        /// discount's Name is null.
        /// </summary>
        [DataMember]
        [Display(Description = "Discount 10%")]
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                var oldValue = this.Name;
                this.name = value;
                global::Grassland.Declarative.NotificationAmender<RetailDiscount>.OnPropertyChanged(this, "Name", oldValue, value, this.Name);
            }
        }

        private string description;

        [DataMember]
        [Display(Description = "Discount 10% off for product")]
        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                var oldValue = this.Description;
                this.description = value;
                global::Grassland.Declarative.NotificationAmender<RetailDiscount>.OnPropertyChanged(this, "Description", oldValue, value, this.Description);
            }
        }

        /// <summary>
        /// ShortName and PrintFormat are strings separate from Name; nothing here derives one from
        /// another, so each must be set on its own.
        /// </summary>
        private string shortName;

        [DataMember]
        [Display(Description = "-10% (Display on button)")]
        public string ShortName
        {
            get
            {
                return this.shortName;
            }
            set
            {
                var oldValue = this.ShortName;
                this.shortName = value;
                global::Grassland.Declarative.NotificationAmender<RetailDiscount>.OnPropertyChanged(this, "ShortName", oldValue, value, this.ShortName);
            }
        }

        private string printFormat;

        [DataMember]
        [Display(Description = "@-10% (Print on receipt)")]
        public string PrintFormat
        {
            get
            {
                return this.printFormat;
            }
            set
            {
                var oldValue = this.PrintFormat;
                this.printFormat = value;
                global::Grassland.Declarative.NotificationAmender<RetailDiscount>.OnPropertyChanged(this, "PrintFormat", oldValue, value, this.PrintFormat);
            }
        }

        private double rate;

        /// <summary>
        /// Rate is a double labelled as a percentage with example 10, so ten percent is stored as
        /// 10 rather than 0.10. Nothing here bounds it, so negative values or values over 100 are
        /// accepted.
        /// </summary>
        [DataMember]
        [Display(Name = "Rate (%)", Description = "10")]
        public double Rate
        {
            get
            {
                return this.rate;
            }
            set
            {
                // There is no equality check, so assigning the same rate again still calls the
                // amender with equal old and new values.
                var oldValue = this.Rate;
                this.rate = value;
                global::Grassland.Declarative.NotificationAmender<RetailDiscount>.OnPropertyChanged(this, "Rate", oldValue, value, this.Rate);
            }
        }

        /// <summary>
        /// Amount is a decimal held independently of Rate; setting one never clears or changes the
        /// other.
        /// </summary>
        private decimal amount;

        [DataMember]
        public decimal Amount
        {
            get
            {
                return this.amount;
            }
            set
            {
                var oldValue = this.Amount;
                this.amount = value;
                global::Grassland.Declarative.NotificationAmender<RetailDiscount>.OnPropertyChanged(this, "Amount", oldValue, value, this.Amount);
            }
        }

        /// <summary>
        /// SortOrder is a plain int with no uniqueness check here, so two discounts may share a
        /// value.
        /// </summary>
        private int sortOrder;

        [DataMember]
        public int SortOrder
        {
            get
            {
                return this.sortOrder;
            }
            set
            {
                var oldValue = this.SortOrder;
                this.sortOrder = value;
                global::Grassland.Declarative.NotificationAmender<RetailDiscount>.OnPropertyChanged(this, "SortOrder", oldValue, value, this.SortOrder);
            }
        }

        /// <summary>
        /// Type and Target start at the enum value zero on a new instance, since the constructor
        /// assigns nothing.
        /// </summary>
        private RetailDiscountType type;

        [DataMember]
        public RetailDiscountType Type
        {
            get
            {
                return this.type;
            }
            set
            {
                var oldValue = this.Type;
                this.type = value;
                global::Grassland.Declarative.NotificationAmender<RetailDiscount>.OnPropertyChanged(this, "Type", oldValue, value, this.Type);
            }
        }

        private RetailDiscountTarget target;

        [DataMember]
        public RetailDiscountTarget Target
        {
            get
            {
                return this.target;
            }
            set
            {
                var oldValue = this.Target;
                this.target = value;
                global::Grassland.Declarative.NotificationAmender<RetailDiscount>.OnPropertyChanged(this, "Target", oldValue, value, this.Target);
            }
        }

        public RetailDiscount()
        {
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Explicit interface implementation that passes the arguments unchanged, with this
        /// instance, to NotifyHelper.RaiseArgEvent.
        /// </summary>
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(global::System.ComponentModel.PropertyChangedEventArgs args)
        {
            global::Grassland.Declarative.NotifyHelper.RaiseArgEvent(this, args);
        }

        #endregion
    }
}
