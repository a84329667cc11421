/*
 * Abstract base for list view models that keeps a query text, notifies bindings whenever it is
 * set, and leaves Refresh to subclasses.
 */
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Infrastructure;

namespace Grassland.Applications
{
    public abstract class GrasslandListVM : NotificationObject
    {
        #region Fields

        private string queryText;

        #endregion Fields

        public string QueryText
        {
            get
            {
                return queryText;
            }
            set
            {
                queryText = value;
                // Notifies on every set, even when the value is unchanged, and does not call
                // Refresh.
                this.RaisePropertyChanged(() => QueryText);
            }
        }

        public abstract void Refresh();
    }
}
