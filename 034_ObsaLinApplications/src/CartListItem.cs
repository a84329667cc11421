/*
 * Bindable row for one item in a cart, also usable as an `ITaxable`. Each setter raises change
 * notification, and a few properties are derived. Setting `Quantity` recomputes the stored
 * `Price`, while `Total` and `HasSalesPerson` are computed on every read. `SetFlash` raises a
 * short-lived `Flash` flag for the view to react to.
 */
using System;
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Enterprise.Domain;
using System.Reactive.Subjects;
using Grassland.Services;
using System.Reactive.Linq;

namespace ObsaLin.Applications
{
	public class CartListItem : NotificationObject, ITaxable
	{
		string itemCode;
		public string ItemCode { get { return itemCode; } set { itemCode = value; RaisePropertyChanged(() => ItemCode); } }
		string item;
		public string Item { get { return item; } set { item = value; RaisePropertyChanged(() => Item); } }
		string itemExtra;
		public string ItemExtra { get { return itemExtra; } set { itemExtra = value; RaisePropertyChanged(() => ItemExtra); } }
		public int? ProductId { get; set; }
		int quantity;


		public int Quantity
		{
			get { return quantity; }
			// `Price` is recomputed only here, from the current `UnitPrice`. Changing `UnitPrice`
			// later leaves `Price` stale, so set `UnitPrice` before `Quantity`. For example,
			// `UnitPrice` 2.50 and then `Quantity` 3 gives `Price` 7.50.
			set { quantity = value; RaisePropertyChanged(() => Quantity);
			Price = quantity * UnitPrice;
			}
		}

		decimal unitPrice;
		public decimal UnitPrice { get { return unitPrice; } set { unitPrice = value; RaisePropertyChanged(() => UnitPrice); } }
		decimal price;
		public decimal Price { get { return price; } set { price = value; RaisePropertyChanged(() => Price); } }
		decimal priceAdjust;
		public decimal PriceAdjust { get { return priceAdjust; } set { priceAdjust = value; RaisePropertyChanged(() => PriceAdjust); } }
		string unit;
		public string Unit { get { return unit; } set { unit = value; RaisePropertyChanged(() => Unit); } }
		bool flash;
		public bool Flash { get { return flash; } set { flash = value; RaisePropertyChanged(() => Flash); } }
		bool isSelected;
		public bool IsSelected { get { return isSelected; } set { isSelected = value; RaisePropertyChanged(() => IsSelected); } }
		bool printed;
		public bool Printed { get { return printed; } set { printed = value; RaisePropertyChanged(() => Printed); } }

		public void SetFlash()
		{
			Flash = true;
			// `Flash` goes back to false by itself about 0.3 seconds after being set.
			Observable.Timer(TimeSpan.FromSeconds(0.3)).Subscribe(x =>
			Flash = false);
		}

		double? ITaxable.Quantity
		{
			get { return (double)Quantity;}
		}

		public string TaxChargeCode
		{ get; set; }

		/// <summary>
		/// Calculated directly from its parts, not from `Price`, and includes `PriceAdjust`. For
		/// example, `Quantity` 3, `UnitPrice` 2.50 and `PriceAdjust` -1 give 6.50.
		/// </summary>
		public decimal? Total
		{
			get { return Quantity * UnitPrice + PriceAdjust; }
		}

		public double ContinuousQuantity
		{ get; set; }
        public bool IsExisting { get; set; }
        public Guid Guid { get; set; }
        int? salesPersonId;
        public int? SalesPersonId
        {
            get { return salesPersonId; }
            // `HasSalesPerson` is derived from this ID, so its change is raised here too.
            set { salesPersonId = value; RaisePropertyChanged(() => SalesPersonId); RaisePropertyChanged(() => HasSalesPerson); }
        }
        string salesPersonName;
        public string SalesPersonName
        {
            get { return salesPersonName; }
            set { salesPersonName = value; RaisePropertyChanged(() => SalesPersonName); }
        }

        public bool HasSalesPerson
        {
            get { return SalesPersonId.HasValue; }
        }
    }
}
