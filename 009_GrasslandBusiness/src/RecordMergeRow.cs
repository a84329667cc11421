/*
 * Holds one row's merge state. Status and Result raise PropertyChanged on every set, so bound
 * listeners refresh; ErrorMessage and Message are plain properties that raise no notification.
 */
using System.Data;
using System.ComponentModel;

namespace Grassland.Business
{
    public partial class RecordMergeRow<T> : INotifyPropertyChanged
    {
        RecordMergeRowStatus status;
        public RecordMergeRowStatus Status
        {
            get { return status; }
            set
            {
                // The field is written before the event fires, so handlers reading Status see the
                // new value, even when it is unchanged.
                status = value;
                this.OnPropertyChanged("Status");
            }
        }

        public string ErrorMessage { get; set; }

        public string Message { get; set; }

        RecordMergeResult result;
        public RecordMergeResult Result
        {
            get { return result; }
            set
            {
                result = value;
                this.OnPropertyChanged("Result");
            }
        }

        // Event wiring
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers this does nothing.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
