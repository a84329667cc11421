/*
 * Defines the serializable customer record: contact details, addresses and remarks as plain
 * strings, plus the customer's invoices. Each stored property is a data member, so it goes into
 * the data contract. The constructor gives every new customer an empty invoice collection. The
 * DataType attributes only mark Address, Remark and ShippingAddress as multi-line text and Email
 * as an email address.
 */
using Grassland.Domain;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// KnownType lets the data contract serializer accept Invoice objects inside the Invoices
    /// collection of a serialized customer.
    /// </summary>
    [DataContract]
    [KnownType(typeof(Invoice))]
    [Declarative.AutoDataContract]
    [Declarative.AutoNotifyPropertyChanged]

    public class Customer : GrasslandAuditable
    {

        [DataMember]
        public string Name { get; set; }
        [DataMember]
        [DataType(DataType.MultilineText)]
        public string Address { get; set; }
        [DataMember]
        public string PhonePrimary { get; set; }
        [DataMember]
        public string PhoneAlternative { get; set; }
        [DataMember]
        public string Fax { get; set; }
        [DataMember]
        [DataType(DataType.EmailAddress)]
        public string Email { get; set; }
        [DataMember]
        [DataType(DataType.MultilineText)]
        public string Remark { get; set; }
        [DataMember]
        [DataType(DataType.MultilineText)]
        public string ShippingAddress { get; set; }
        [DataMember]
        public string ContactPerson { get; set; }

        [DataMember]
        public Grassland.Domain.TrackableCollection<Invoice> Invoices { get; set; }

        public Customer()
        {
            // A Customer created with new starts with an empty Invoices collection instead of
            // null, so callers can add invoices at once.
            this.Invoices = new Grassland.Domain.TrackableCollection<Invoice>();
        }
    }
}
