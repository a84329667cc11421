using System.Windows;
using System.Windows.Threading;
using Microsoft.Practices.Prism.ViewModel;

namespace Grassland.Applications
{
    /// <summary>
    /// Async collection view model of grassland
    /// </summary>
    public abstract class GrasslandAsyncCollectionVM:NotificationObject
    {
        private int totalPage=0;
        private int currentPage=0;
        private string queryText;

        /// <summary>
        /// Refresh the view model
        /// </summary>
        public abstract void Refresh();

        /// <summary>
        /// Total page of the underlining collection
        /// </summary>
        public int TotalPage
        {
            get { return totalPage; }
            set
            {
                // Any value is stored; CurrentPage is not adjusted when this changes.
                totalPage = value;
                // The lambda form lets Prism take the property name from the expression, so a
                // rename keeps the notification in sync.
                RaisePropertyChanged(() => TotalPage);
            }
        }

        /// <summary>
        /// Current page index of the underlining collection
        /// </summary>
        public int CurrentPage
        {
            get { return currentPage; }
            set
            {
                if(value<0||value>totalPage) value=1;
                currentPage = value;
                RaisePropertyChanged(() => CurrentPage);
            }
        }

        /// <summary>
        /// A query text
        /// </summary>
        public string QueryText
        {
            get { return queryText; }
            set
            {
                // Stored as given, null or empty included; AsyncSearchV sets it just before
                // running the refresh command, so Refresh can read it here.
                queryText = value;
                RaisePropertyChanged(() => QueryText);
            }
        }
    }
}
