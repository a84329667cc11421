using System.Collections.Specialized;
using System.Linq;
using Grassland.Declarative;
using Grassland.Domain;

namespace Grassland.Business.FNB.Domains
{
    /// <summary>
    /// A floor plan: its background image (raw bytes and MIME type) and its tables. A saved table
    /// removed from OrderPoints is recorded on the handler, so submitting the layout deletes it.
    /// </summary>
    [AutoDataContract]
    [AutoNotifyPropertyChanged]
    [DataContextName(Name = "FNBData")]
    public class Layout : GrasslandStandardEntity
    {
        public Layout()
        {
            // The setter moves the change handler onto each collection it is given.
            OrderPoints = new TrackableCollection<OrderPoint>();
        }

        private void OrderPoints_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
                e.OldItems.OfType<OrderPoint>().Where(x => x.Id != 0).ToList().ForEach(x => EntityHandler.RecordRemovalFromCollectionProperties("OrderPoints", x));
        }

        public byte[] Image { get; set; }

        public string ImageType { get; set; }

        private TrackableCollection<OrderPoint> orderPoints;
        public virtual TrackableCollection<OrderPoint> OrderPoints
        {
            get { return orderPoints; }
            set
            {
                if (orderPoints != null) orderPoints.CollectionChanged -= OrderPoints_CollectionChanged;
                orderPoints = value;
                if (orderPoints != null) orderPoints.CollectionChanged += OrderPoints_CollectionChanged;
            }
        }
    }
}
