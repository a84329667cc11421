/*
 * Holds the bindable state for generating a document from a recurring Invoice: the source invoice,
 * the target date, the frequency, a model and a generation Status. Only Status raises change
 * notification, so changes to the other properties are not pushed to bound views. PreviewCommand
 * and OpenCommand each wrap a private method in a DelegateCommand.
 */
using ObsaLin.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    public class DocumentGenerationVM : NotificationObject
    {
        public Invoice RecurringDocument { get; set; }
        public DateTime ForDate { get; set; }
        public RecurringFrequency Frequency { get; set; }
        public Invoice Model { get; set; }

        private GenerationStatus status;
        public GenerationStatus Status
        {
            get { return status; }
            set 
            {
                // The field is set before the notification is raised, so listeners that read
                // Status see the new value.
                status = value;
                RaisePropertyChanged(() => Status);
            }
        }

        private ICommand previewCommand;
        public ICommand PreviewCommand
        {
            get
            {
                // Built on the first read and reused after that, in the same way as OpenCommand
                // below.
                return previewCommand ?? (previewCommand = new DelegateCommand(Preview));
            }
        }
        private void Preview()
        {

        }

        private ICommand openCommand;
        public ICommand OpenCommand
        {
            get
            {
                return openCommand ?? (openCommand = new DelegateCommand(Open));
            }
        }
        private void Open()
        {

        }
    }
}
