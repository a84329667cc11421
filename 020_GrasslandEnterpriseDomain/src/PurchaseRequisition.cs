/*
 * Defines a purchase requisition document holding currency, status, a reference, related purchase
 * orders, requisition lines and a branch link. The Lines setter keeps a change handler attached to
 * the current collection. That handler reports added lines whose Id is 0, and every removed line,
 * to EntityHandler under the "Lines" name.
 */
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Foundation;
using System.Linq;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain
{
    [Document]
    [AutoDataContract,
    AutoNotifyPropertyChanged]
    public class PurchaseRequisition : GrasslandDocumentable
    {
        public PurchaseRequisition()
        {
            this.Currency = new GrasslandCurrency();

            this.PurchaseOrders = new TrackableCollection<PurchaseOrder>();
            // Only Lines is observed, its setter moving the handler onto each collection it is
            // given. Changes to PurchaseOrders are not recorded by this handler.
            this.Lines = new TrackableCollection<PurchaseRequisitionLine>();
        }

        /// <summary>
        /// Mirrors the invoice line handler. The "Lines" string it passes must match the Lines
        /// property name.
        /// </summary>
        private void Lines_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    // A line whose Id is nonzero is not recorded when added.
                    e.NewItems.OfType<PurchaseRequisitionLine>().Where(x => x.Id == 0).ToList().ForEach(x => this.EntityHandler.RecordAdditionToCollectionProperties("Lines", x));
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    // Removed lines are recorded whatever their Id. Replace, Move and Reset fall
                    // to the default case and record nothing.
                    e.OldItems.OfType<PurchaseRequisitionLine>().ToList().ForEach(x => this.EntityHandler.RecordRemovalFromCollectionProperties("Lines", x));
                    break;
                default:
                    break;
            }
        }

        #region Generated Properties

        [DataMember]
        public GrasslandCurrency Currency { get; set; }

        [DataMember]
        public PurchaseRequisitionStatus Status { get; set; }

        [DataMember]
        public string Reference { get; set; }

        [DataMember]
        public TrackableCollection<PurchaseOrder> PurchaseOrders { get; set; }

        private TrackableCollection<PurchaseRequisitionLine> lines;
        [DataMember]
        public TrackableCollection<PurchaseRequisitionLine> Lines
        {
            get { return lines; }
            set
            {
                // Unsubscribing first means a replaced collection stops being recorded. Assigning
                // the same instance again still leaves exactly one subscription.
                if (lines != null) lines.CollectionChanged -= Lines_CollectionChanged;
                lines = value;
                if (lines != null) lines.CollectionChanged += Lines_CollectionChanged;
            }
        }
        #endregion


        [DataMember]
        public int? BranchId { get; set; }

        [DataMember]
        public virtual CompanyBranch Branch { get; set; }


    }

}
