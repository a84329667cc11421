/*
 * Describes one payment: its amount, its reference number and its payment method, with an optional
 * sales bill. Each relation is held as a foreign-key id plus a navigation property. The explicit
 * interface method passes the given event arguments to NotifyHelper.RaiseArgEvent.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using Grassland.Declarative;
using Grassland.Domain;

namespace Grassland.Enterprise.Domain
{
  [AutoDataContract]
  [AutoNotifyPropertyChanged]
  [DataContract]
  public class SalesPayment : GrasslandAuditable, INotifyPropertyChangedAmendment
  {
    [DataMember]
    public int PaymentMethodId { get; set; }
    [DataMember]
    public PaymentMethod PaymentMethod { get; set; }
    /// <summary>
    /// Nullable, so a payment may be stored with no sales bill.
    /// </summary>
    [DataMember]
    public int? SalesBillId { get; set; }
    [DataMember]
    public SalesBill SalesBill { get; set; }
    [DataMember]
    public decimal Amount { get; set; }
    [DataMember]
    public string ReferenceNumber { get; set; }

      void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
      {
          NotifyHelper.RaiseArgEvent(this, args);
      }
  }
}
