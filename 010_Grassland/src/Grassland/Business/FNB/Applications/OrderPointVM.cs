namespace Grassland.Business.FNB.Applications
{
    using System;
    using System.Collections.ObjectModel;
    using Grassland.Declarative;
    using Microsoft.Practices.Prism.ViewModel;
    using ObsaLin.Applications;
    using ObsaLin.Applications.Retail;

    /// <summary>
    /// One table of the live floor plan: its place, what is ordered on it, its status and its
    /// booking times. The table map keeps these in POSData.temp (JSON) between sessions.
    /// </summary>
    [AutoNotifyPropertyChanged]
    public class OrderPointVM : NotificationObject, IOrderPoint
    {
        public OrderPointVM()
        {
            ItemsOrdered = new ObservableCollection<CartListItem>();
        }

        public int Number { get; set; }

        public string Name { get; set; }

        public int Left { get; set; }

        public int Top { get; set; }

        public string Payload { get; set; }

        public OrderPointStatus Status { get; set; }

        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        public bool Reminded { get; set; }

        /// <summary>
        /// When the table called for service; null when no call is pending.
        /// </summary>
        [RaiseChanged("HasCall")]
        public DateTime? Called { get; set; }

        public DateTime LastUpdated { get; set; }

        public ObservableCollection<CartListItem> ItemsOrdered { get; set; }

        /// <summary>
        /// The table's name, or its number when it has none.
        /// </summary>
        public string OrderPointName => string.IsNullOrEmpty(Name) ? Number.ToString() : Name;

        public bool HasCall => Called.HasValue;

        /// <summary>
        /// Lets the bound time since the call redraw.
        /// </summary>
        public void RefreshCallTime()
        {
            RaisePropertyChanged(nameof(Called));
        }
    }
}
