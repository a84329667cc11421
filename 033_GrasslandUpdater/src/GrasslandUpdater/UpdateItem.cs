/*
 * Bindable model for one update package. Only Status raises PropertyChanged, so bound views
 * refresh on status changes alone. The other properties are read once when bound.
 */
using System;
using System.ComponentModel;

namespace GrasslandUpdater
{
    public class UpdateItem : INotifyPropertyChanged
    {
        public string Item { get; set; }
        public int FileSize { get; set; }
        public string Version { get; set; }
        public string Link { get; set; }
        private UpdatePackageStatus status;
        public UpdatePackageStatus Status
        {
            get { return status; }
            set
            {
                status = value;
                OnPropertyChanged("Status");
            }
        }
        public string Size
        {
            get
            {
                // Divides FileSize by 1024 twice and formats the result with two decimals. For
                // example, 1572864 gives "1.50MB".
                return ((double)FileSize / 1024.0 / 1024.0).ToString("F2") + "MB";

            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyChanged)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyChanged));
            }
        }
    }

}
