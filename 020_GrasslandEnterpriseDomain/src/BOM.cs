/*
 * Defines a bill-of-material document and its line entity, both raising change notifications and
 * serializable by data contract. A BillOfMaterial owns a TrackableCollection of lines. The
 * collection's setter moves the CollectionChanged subscription from the old collection to the new
 * one, and the handler reports added and removed lines to EntityHandler under the property name
 * "BillOfMaterialLines". Each line points back to its bill by id and by reference and optionally
 * to a Material. The Document attribute's format strings follow standard .NET composite
 * formatting: number 7 with "BOM{0:D3}" gives "BOM007", and revision 2 with "-{0:D2}" gives "-02".
 */
using Grassland.Declarative;
using Grassland.Domain;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain
{
    [AutoNotifyPropertyChanged()]
    [AutoDataContract()]
    [DataContract()]
    [Document(Name = "Bill of Material", DocumentTypeName = "BillOfMaterial", DocumentIdFormat = "BOM{0:D3}", RevisionFormat = "-{0:D2}")]
    [DisplayName("BOM")]
    [UIPresentation(Color = "DarkMagenta", ShortName = "BOM")]
    public class BillOfMaterial : GrasslandDocumentable, INotifyPropertyChangedAmendment
    {
        /// <summary>
        /// The collection is created here and subscribed by the setter (as is any collection
        /// assigned later) so that adds and removes are recorded with the entity handler.
        /// </summary>
        public BillOfMaterial()
        {
            // Assigning through the property, not the field, makes the setter attach the
            // CollectionChanged handler to this first collection.
            this.BillOfMaterialLines = new TrackableCollection<BillOfMaterialLine>();
        }

        /// <summary>
        /// Turns collection events into change records that EntityHandler keeps for the
        /// BillOfMaterialLines property. Replace, Move and Reset actions match no case, so nothing
        /// is recorded for them.
        /// </summary>
        void BillOfMaterialLines_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Only lines whose Id is 0 are recorded as additions. Adding lines with Ids 0
                    // and 15 records just the first; a line that already has an Id is not
                    // recorded.
                    e.NewItems.OfType<BillOfMaterialLine>()
                        .Where(x => x.Id == 0).ToList()
                        .ForEach(x => this.EntityHandler.RecordAdditionToCollectionProperties("BillOfMaterialLines", x));
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Every removed line is recorded, whatever its Id. OfType skips any item that
                    // is not a BillOfMaterialLine.
                    e.OldItems.OfType<BillOfMaterialLine>().ToList()
                        .ForEach(x => this.EntityHandler.RecordRemovalFromCollectionProperties("BillOfMaterialLines", x));
                    break;
            }
        }

        TrackableCollection<BillOfMaterialLine> billOfMaterialLines;
        [DataMember]
        public TrackableCollection<BillOfMaterialLine> BillOfMaterialLines
        {
            get { return billOfMaterialLines; }
            set
            {
                // Unsubscribing before subscribing stops a replaced collection from still
                // reporting to this entity. Assigning the same instance again unsubscribes and
                // resubscribes it, which leaves exactly one handler. Assigning null leaves no
                // subscription at all.
                var oldValue = BillOfMaterialLines;
                if (oldValue != null) oldValue.CollectionChanged -= BillOfMaterialLines_CollectionChanged;
                if (value != null) value.CollectionChanged += BillOfMaterialLines_CollectionChanged;
                billOfMaterialLines = value; OnPropertyChanged(s => BillOfMaterialLines, oldValue, value);
            }
        }

        int? productId;
        [DataMember]
        public int? ProductId
        {
            get { return productId; }
            set { var oldValue = ProductId; productId = value; OnPropertyChanged(s => ProductId, oldValue, value); }
        }

        Product product;
        [DataMember]
        public Product Product
        {
            get { return product; }
            set { var oldValue = Product; product = value; OnPropertyChanged(s => Product, oldValue, value); }
        }

        string referenceID;
        [DataMember]
        public string ReferenceID
        {
            get { return referenceID; }
            set { string oldValue = ReferenceID; referenceID = value; OnPropertyChanged(s => ReferenceID, oldValue, value); }
        }
        BillOfMaterialStatus status;
        [DataMember]
        public BillOfMaterialStatus Status
        {
            get { return status; }
            set { BillOfMaterialStatus oldValue = Status; status = value; OnPropertyChanged(s => Status, oldValue, value); }
        }

        /// <summary>
        /// A derived, read-only value with no setter. It returns an empty string when Product is
        /// null and never looks at ProductId. If the Product is present but has a null Name, it
        /// returns null.
        /// </summary>
        public String ProductName
        {
            get
            {
                if (this.Product != null)
                {
                    return this.Product.Name;
                }
                return string.Empty;
            }
        }

        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            NotifyHelper.RaiseArgEvent(this, args);
        }
    }

    /// <summary>
    /// One component row of a bill. No and Order are nullable, while BillOfMaterialId is a plain
    /// int, so it reads 0 until it is set.
    /// </summary>
    [AutoNotifyPropertyChanged()]
    [AutoDataContract()]
    [DataContract()]
    public class BillOfMaterialLine : GrasslandStandardEntity
    {
        int? no;
        [DataMember]
        public int? No
        {

            get { return no; }
            set { int? oldValue = No; no = value; OnPropertyChanged(s => No, oldValue, value); }
        }

        int? order;
        [DataMember]
        public int? Order
        {
            get { return order; }
            set { int? oldValue = Order; order = value; OnPropertyChanged(s => Order, oldValue, value); }
        }
        
        string itemCode;
        [DataMember]
        public string ItemCode
        {
            get { return itemCode; }
            set { string oldValue = ItemCode; itemCode = value; OnPropertyChanged(s => ItemCode, oldValue, value); }
        }
        string name;
        [DataMember]
        public string Name
        {
            get { return name; }
            set { string oldValue = Name; name = value; OnPropertyChanged(s => Name, oldValue, value); }
        }
        string unit;
        [DataMember]
        public string Unit
        {
            get { return unit; }
            set { string oldValue = Unit; unit = value; OnPropertyChanged(s => Unit, oldValue, value); }
        }
        double? quantity;
        [DataMember]
        public double? Quantity
        {
            get { return quantity; }
            set { double? oldValue = Quantity; quantity = value; OnPropertyChanged(s => Quantity, oldValue, value); }
        }
        int? materialId;
        [DataMember]
        public int? MaterialId
        {
            get { return materialId; }
            set { int? oldValue = MaterialId; materialId = value; OnPropertyChanged(s => MaterialId, oldValue, value); }
        }
        Material material;
        [DataMember]
        public Material Material
        {
            get { return material; }
            set { Material oldValue = Material; material = value; OnPropertyChanged(s => Material, oldValue, value); }
        }

        int billOfMaterialId;
        [DataMember]
        public int BillOfMaterialId
        {
            get { return billOfMaterialId; }
            set { var oldValue = BillOfMaterialId; billOfMaterialId = value; OnPropertyChanged(s => BillOfMaterialId, oldValue, value); }
        }

        BillOfMaterial billOfMaterial;
        [DataMember]
        public BillOfMaterial BillOfMaterial
        {
            get { return billOfMaterial; }
            set { var oldValue = BillOfMaterial; billOfMaterial = value; OnPropertyChanged(s => BillOfMaterial, oldValue, value); }
        }
    }
}
