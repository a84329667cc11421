/*
 * A quotation document that holds customer contact details, payment terms, currency, a tax table
 * reference and a collection of quotation lines. Whenever lines are added to or removed from the
 * collection, the change is reported to EntityHandler under the property name "QuotationLines", so
 * line changes are recorded against the quotation. The payment term is kept as the string
 * QuotationTerms and parsed back into an enum on every read. The tax summary is kept in the
 * Dynamic property bag rather than as its own mapped or serialized member.
 */
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain
{
    [AutoDataContract, AutoNotifyPropertyChanged]
    [KnownType(typeof(QuotationLine))]
    [Document(Color = "Crimson", ShortName="QUO")]
    public class Quotation : GrasslandDocumentable, IEmailSupport, INotifyPropertyChangedAmendment
    {
        private TrackableCollection<QuotationLine> quotationLines;

        public Quotation()
        {

            this.Currency = new GrasslandCurrency();

            quotationLines = new TrackableCollection<QuotationLine>();
            // The constructor assigns the field and wires the handler directly, so it is attached
            // once.
            QuotationLines.CollectionChanged += QuotationLines_CollectionChanged;

        }

        void QuotationLines_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    // Only new lines, meaning those with Id 0, are recorded as additions, so
                    // adding a line that already has an Id records nothing. Removals are recorded
                    // for every line whatever its Id. Any other action, such as Replace or Reset,
                    // records nothing.
                    e.NewItems.OfType<QuotationLine>().Where(x => x.Id == 0).ToList().ForEach(x =>
                            {
                                EntityHandler.RecordAdditionToCollectionProperties("QuotationLines", x);
                            });
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    e.OldItems.OfType<QuotationLine>().ToList().ForEach(x =>
                    {
                        EntityHandler.RecordRemovalFromCollectionProperties("QuotationLines", x);
                    });
                    break;
            }
        }

        [DisplayLink(LinkDisplayBinding="CustomerName")]
        [DataMember]
        public int? CustomerId { get; set; }

        [DataMember]
        public Customer Customer { get; set; }

        [DataMember]
        public string OrderNo { get; set; }

        [DataMember]
        [Required(ErrorMessage = "Customer Name can not be empty")]
        public string CustomerName { get; set; }

        [DataMember]
        public string CustomerContact { get; set; }

        [DataMember]
        public string CustomerFax { get; set; }

        [DataMember]
        public string CustomerPhone { get; set; }

        [DataMember]
        [DataType(DataType.EmailAddress)]
        public string CustomerEmail { get; set; }

        [DataMember]
        public string CustomerContactPerson { get; set; }

        [DataMember]
        public string QuotationTerms { get; set; }

        [DataMember]
        public int? QuotationTermsParameter { get; set; }

        [DataMember]
        public int? BranchId { get; set; }

        [DataMember]
        public virtual CompanyBranch Branch { get; set; }

        [DataMember]
        [DataType(DataType.MultilineText)]
        public string BillTo { get; set; }

        /// <summary>
        /// Supplies CustomerEmail as the address to send to and has no setter of its own.
        /// </summary>
        public string SendingEmail
        {
            get { return this.CustomerEmail; }
        }

        [DataMember]
        public GrasslandCurrency Currency { get; set; }

        [DataMember]
        public QuotationStatus Status { get; set; }

        public string QuotationTermString
        {
            get
            {
                // With PaymentTerm Payment and QuotationTermsParameter 30, this gives the Payment
                // display name followed by " 30 Days". A null parameter turns into an empty
                // string, so the text keeps both spaces around the missing number.
                switch (PaymentTerm)
                {
                    case QuotationPaymentTerm.COD:
                        return DisplayNameHelper.GetDisplayName(QuotationPaymentTerm.COD);
                    case QuotationPaymentTerm.Payment:
                        return DisplayNameHelper.GetDisplayName(QuotationPaymentTerm.Payment) + " " + QuotationTermsParameter.ToString() + " Days";
                    default:
                        return string.Empty;
                }
            }
        }

        [DataMember]
        public QuotationPaymentTerm PaymentTerm
        {
            get
            {
                // TryParse accepts an enum name or number. When QuotationTerms is null or cannot
                // be parsed, TryParse fails and sets the out value to the enum's zero value. The
                // getter then returns that value.
                var quotationpaymentTerm = QuotationPaymentTerm.COD;
                Enum.TryParse<QuotationPaymentTerm>(this.QuotationTerms, out quotationpaymentTerm);
                return quotationpaymentTerm;
            }
            set
            {
                // The term is stored by name, so reading PaymentTerm right after setting it
                // returns the same value.
                this.QuotationTerms = value.ToString();
                this.OnPropertyChanged("PaymentTerm");
            }
        }

        [DataMember]
        public QuotationSumType TotalType { get; set; }

        public bool HasSum
        {
            // False only for NoSum. Every other total type counts as having a sum.
            get { return !(TotalType == QuotationSumType.NoSum); }
        }

        [DataMember]
        public TrackableCollection<QuotationLine> QuotationLines
        {
            get { return quotationLines; }
            set
            {
                // The handler is detached from the old collection before the swap, so it stops
                // recording changes into this quotation. A null value is allowed and leaves no
                // handler attached.
                if (quotationLines != null)
                {
                    quotationLines.CollectionChanged -= QuotationLines_CollectionChanged;
                }
                quotationLines = value;
                if (quotationLines != null)
                {
                    quotationLines.CollectionChanged += QuotationLines_CollectionChanged;
                }
                this.OnPropertyChanged("QuotationLines");
            }
        }

        public string CurrencySymbol
        {
            // Relies on Currency being non-null, which the constructor ensures until something
            // assigns null.
            get { return this.Currency.Symbol; }
        }

        [DataMember]
        public int? TaxTableUsedId { get; set; }

        [DataMember]
        public TaxTable TaxTableUsed { get; set; }

        [NotMapped, IgnoreDataMember]
        public List<TaxChargeItem> Summary
        {
            get
            {
                // Returns null until a summary has been set. Because the property is not mapped
                // and not a data member, it persists only through the Dynamic bag under the key
                // "Summary".
                if (GrasslandDynamicHelper.ContainsProperty(this.Dynamic, "Summary"))
                {
                    return GrasslandDynamicHelper.GetProperty<List<TaxChargeItem>>(this.Dynamic, "Summary");
                }
                else
                {
                    return null;
                }
            }
            set
            {
                GrasslandDynamicHelper.SetProperty(this.Dynamic, "Summary", value);
                this.OnPropertyChanged("Summary");
            }
        }

        [DataMember]
        public int? SalesPersonId { get; set; }

        [DataMember]
        public string SalesPersonName { get; set; }

        /// <summary>
        /// An explicit interface member that passes the ready-made event args to
        /// NotifyHelper.RaiseArgEvent with this quotation as the sender.
        /// </summary>
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            NotifyHelper.RaiseArgEvent(this, args);
        }
    }
}
