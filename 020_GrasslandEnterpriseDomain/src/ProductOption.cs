/*
 * A named product option with a sort position, serialized by data contract, holding a collection
 * of ProductOptionGroup; the group class holds the matching Options collection.
 */
using Grassland.Domain;
using Grassland.Declarative;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain
{
    [AutoNotifyPropertyChanged]
    [AutoDataContract]
    [DataContract]
    public partial class ProductOption : GrasslandStandardEntity, INotifyPropertyChangedAmendment
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public int SortOrder { get; set; }
        /// <summary>
        /// Not created by this class, so it stays null until assigned.
        /// </summary>
        [DataMember]
        public TrackableCollection<ProductOptionGroup> Groups { get; set; }

        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            NotifyHelper.RaiseArgEvent(this, args);
        }
    }
}
