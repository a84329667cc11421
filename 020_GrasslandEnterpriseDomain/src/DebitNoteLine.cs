/*
 * Models one debit note line: a product or free-text item, a unit, a quantity, a unit value and a
 * read-only Total. The unit value can also be derived as the difference between a previous and a
 * current unit value, computed by the overridden OnPropertyChanged whenever either changes. Each
 * stored property reports assignments through NotificationAmender<DebitNoteLine>, with UnitValue
 * and Quantity using its quick variant.
 */
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using System.Xml.Serialization;
namespace Grassland.Enterprise.Domain
{
    [DataContract]
    [AutoNotifyPropertyChanged]
    [AutoDataContract]
    [KnownType ( typeof ( DebitNote ) )]
    public class DebitNoteLine
        : GrasslandStandardEntity
        , ITaxable
    {
        /// <summary>
        /// Runs for every property notification on the line; only CurrentUnitValue or
        /// PreviousUnitValue trigger the recalculation, and all other names go straight to the base
        /// handler.
        /// </summary>
        public override void OnPropertyChanged ( string  propertyName )
      {
          if ( propertyName == "CurrentUnitValue" || propertyName == "PreviousUnitValue" )
          {
              // UnitValue is recomputed only when a current value exists, with a missing previous
              // value counted as zero: previous 10 and current 7 give 3, previous null and current
              // 4 give -4. Clearing CurrentUnitValue leaves the last UnitValue in place.
              if ( CurrentUnitValue != null )
                  UnitValue = PreviousUnitValue . GetValueOrDefault ( ) - CurrentUnitValue . GetValueOrDefault ( );
              // Total has no setter, so it is announced here; these nested calls re-enter this
              // override but match neither trigger name and fall through to the base handler.
              OnPropertyChanged ( "ChangeUnitValue" );
              OnPropertyChanged ( "Total" );
          }
          base . OnPropertyChanged ( propertyName );
      }
        /// <summary>
        /// UnitValue and Quantity are tagged RaiseChanged("Total") because Total is computed from
        /// them. DebitNoteId is a non-nullable int, so a line not yet attached to a note reports 0.
        /// </summary>
        string description; [DataMember]public string Description { get { return description; } set { var old = Description; description = value; NotificationAmender < DebitNoteLine > .OnPropertyChanged ( this , "Description", old, value , Description );  } } string item; [DataMember]public string Item { get { return item; } set { var old = Item; item = value; NotificationAmender < DebitNoteLine > .OnPropertyChanged ( this , "Item", old, value , Item );  } } decimal? unitValue; [RaiseChanged("Total")]
 [DataMember]public decimal? UnitValue { get { return unitValue; } set { var old = UnitValue; unitValue = value; NotificationAmender < DebitNoteLine > .OnQuickPropertyChanged ( this , "UnitValue", old, value , UnitValue );  } } decimal? currentUnitValue; [DataMember]public decimal? CurrentUnitValue { get { return currentUnitValue; } set { var old = CurrentUnitValue; currentUnitValue = value; NotificationAmender < DebitNoteLine > .OnPropertyChanged ( this , "CurrentUnitValue", old, value , CurrentUnitValue );  } } decimal? previousUnitValue; [DataMember]public decimal? PreviousUnitValue { get { return previousUnitValue; } set { var old = PreviousUnitValue; previousUnitValue = value; NotificationAmender < DebitNoteLine > .OnPropertyChanged ( this , "PreviousUnitValue", old, value , PreviousUnitValue );  } } double? quantity; [RaiseChanged("Total")]
 [DataMember]public double? Quantity { get { return quantity; } set { var old = Quantity; quantity = value; NotificationAmender < DebitNoteLine > .OnQuickPropertyChanged ( this , "Quantity", old, value , Quantity );  } } int? no; [DataMember]public int? No { get { return no; } set { var old = No; no = value; NotificationAmender < DebitNoteLine > .OnPropertyChanged ( this , "No", old, value , No );  } } int? order; [DataMember]public int? Order { get { return order; } set { var old = Order; order = value; NotificationAmender < DebitNoteLine > .OnPropertyChanged ( this , "Order", old, value , Order );  } } int? productId; [DataMember]public int? ProductId { get { return productId; } set { var old = ProductId; productId = value; NotificationAmender < DebitNoteLine > .OnPropertyChanged ( this , "ProductId", old, value , ProductId );  } } Product product; [DataMember]public Product Product { get { return product; } set { var old = Product; product = value; NotificationAmender < DebitNoteLine > .OnPropertyChanged ( this , "Product", old, value , Product );  } } int debitNoteId; [DataMember]public int DebitNoteId { get { return debitNoteId; } set { var old = DebitNoteId; debitNoteId = value; NotificationAmender < DebitNoteLine > .OnPropertyChanged ( this , "DebitNoteId", old, value , DebitNoteId );  } } DebitNote debitNote; [DataMember]public DebitNote DebitNote { get { return debitNote; } set { var old = DebitNote; debitNote = value; NotificationAmender < DebitNoteLine > .OnPropertyChanged ( this , "DebitNote", old, value , DebitNote );  } } string unit; [DataMember]public string Unit { get { return unit; } set { var old = Unit; unit = value; NotificationAmender < DebitNoteLine > .OnPropertyChanged ( this , "Unit", old, value , Unit );  } } public decimal? Total
        {
            get
            {
                // A null UnitValue or Quantity counts as zero, and the double quantity is cast to
                // decimal, which throws OverflowException for NaN, infinity or values beyond
                // decimal range. Example: UnitValue 3 and Quantity 2.5 give 7.5.
                return ( UnitValue . GetValueOrDefault ( ) ) * (decimal)( Quantity . GetValueOrDefault ( ) );
            }
        }
        string taxChargeCode; [DataMember]public string TaxChargeCode { get { return taxChargeCode; } set { var old = TaxChargeCode; taxChargeCode = value; NotificationAmender < DebitNoteLine > .OnPropertyChanged ( this, "TaxChargeCode", old, value, TaxChargeCode ); } }
    }
}
