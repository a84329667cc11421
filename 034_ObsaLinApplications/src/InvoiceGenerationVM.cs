/*
 * Turns one recurring invoice template into concrete invoices and lets the user save them.
 * OnNavigatedTo loads the template named by the "id" parameter and creates one
 * DocumentGenerationVM per generated date, added both to GeneratedInvoices and to waitingQueue.
 * generateWorker handles that queue one item at a time until each item is Ready. Accept moves
 * Ready items into savingQueue, and saveWorker submits them one by one as new invoices, each
 * completion handler starting the next.
 */
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Enterprise.Domain;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Grassland.Applications;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;
using System.Collections.ObjectModel;

namespace ObsaLin.Applications
{
    public class InvoiceGenerationVM : NotificationObject, INavigationAware
    {
        string viewName;

        #region Properties

        /// <summary>
        /// Stays null until the first OnNavigatedTo, and that null test keeps the list from being
        /// built twice.
        /// </summary>
        ObservableCollection<DocumentGenerationVM> generateInvoices;

        [Dependency]
        public IServiceBase<Invoice> Service
        {
            get;
            set;
        }

        /// <summary>
        /// A BackgroundWorker runs one job at a time, so items wait in the queues and each
        /// completion handler starts the next one.
        /// </summary>
        BackgroundWorker generateWorker = new BackgroundWorker();
        BackgroundWorker saveWorker = new BackgroundWorker();
        /// <summary>
        /// waitingQueue holds items still to be generated and savingQueue accepted items not yet
        /// started; the item in progress has already been dequeued.
        /// </summary>
        Queue<DocumentGenerationVM> waitingQueue = new Queue<DocumentGenerationVM>();
        Queue<DocumentGenerationVM> savingQueue = new Queue<DocumentGenerationVM>();

        DelegateCommand<DocumentGenerationVM> previewCommand;
        DelegateCommand<DocumentGenerationVM> openCommand;

        DelegateCommand acceptCommand;
        DelegateCommand rejectCommand;

        public string ViewName
        {
            get { return viewName; }
            set
            {
                viewName = value;
                RaisePropertyChanged(() => ViewName);
            }
        }

        public ObservableCollection<DocumentGenerationVM> GeneratedInvoices
        {
            get { return generateInvoices; }
            set
            {
                generateInvoices = value;
                RaisePropertyChanged(() => GeneratedInvoices);
            }
        }
        #endregion

        #region Constructor
        public InvoiceGenerationVM()
        {
            generateWorker.DoWork += generateWorker_DoWork;
            generateWorker.RunWorkerCompleted += generateWorker_RunWorkerCompleted;

            saveWorker.DoWork += saveWorker_DoWork;
            saveWorker.RunWorkerCompleted += saveWorker_RunWorkerCompleted;
        }

        #region Save worker

        /// <summary>
        /// Runs on the UI thread; chains the next save so the worker is never started while busy,
        /// which would throw. A failed save is shown and its item goes back to Ready, and the
        /// queue waits for the next Accept.
        /// </summary>
        void saveWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                GeneratedInvoices.Where(x => x.Status == GenerationStatus.Saving).ToList().ForEach(x => x.Status = GenerationStatus.Ready);
                InteractionService.Error(e.Error.Message);
                return;
            }

            if (savingQueue.Any())
            {
                saveWorker.RunWorkerAsync(savingQueue.Dequeue());
            }
        }

        void saveWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            DocumentGenerationVM item = (e.Argument as DocumentGenerationVM);

            // Marking the copy and its lines as added and zeroing Id, Revision and Serial makes
            // Submit insert a new invoice rather than update the template it was cloned from.
            item.Model.EntityHandler.MarkAsAdded();
            item.Model.Status = InvoiceStatus.Open;
            item.Model.Id = 0;
            item.Model.Document.Revision = 0;
            item.Model.Document.Serial = 0;

            item.Model.InvoiceLines.ToList().ForEach(x => { x.EntityHandler.MarkAsAdded(); x.Id = 0; });

            item.Status = GenerationStatus.Saving;

            // Model becomes what Submit returns, so Open later uses the stored Id; if Submit
            // throws, Saved is never set and the completion handler gets e.Error.
            item.Model = Service.Submit(item.Model);

            item.Status = GenerationStatus.Saved;
        }
        #endregion

        #region Generate worker

        void generateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (waitingQueue.Any())
            {
                generateWorker.RunWorkerAsync(waitingQueue.Dequeue());
            }
            else
            {
                // Accept is re-evaluated only after the last item is generated; acceptCommand is
                // still null if nothing has read AcceptCommand yet.
                RaisePropertyChanged(() => AcceptCommand);
                if (acceptCommand != null)
                    acceptCommand.RaiseCanExecuteChanged();
            }
        }

        void generateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            DocumentGenerationVM item = (e.Argument as DocumentGenerationVM);

            // The template itself stays unchanged: only the clone gets dates, so every item starts
            // from the same template.
            Invoice template = item.RecurringDocument;

            item.Status = GenerationStatus.Generating;

            Invoice generatedInvoice = EntityCloner.Clone(template);

            // Fills the copy's placeholders with this item's ForDate.
            DatePlaceholderProcessor.Process(generatedInvoice, item.ForDate);

            item.Model = generatedInvoice;
            item.Status = GenerationStatus.Ready;
        }

        #endregion

        #endregion
        #region INavigationAware Members

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning false makes Prism create a new instance for each navigation request, so
            // each run gets its own queues.
            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext == null)
                return;

            if (GeneratedInvoices == null)
            {
                GeneratedInvoices = new ObservableCollection<DocumentGenerationVM>();

                DocumentRecurringGenerator invoiceGenerator = new DocumentRecurringGenerator();

                List<Invoice> recurringInvoice = new List<Invoice>();

                // Without an id no template is loaded, the list stays empty and nothing is
                // generated.
                string id = navigationContext.Parameters["id"];
                if (!string.IsNullOrEmpty(id))
                {
                    Invoice recurringTemplate = Service.GetItem(id, new string[] { "InvoiceLines" });
                    ViewName = "Invoice Generation for " + recurringTemplate.DocumentId;
                    recurringInvoice.Add(recurringTemplate);
                }
                else
                {
                    ViewName = "Invoice Generation";
                }

                foreach (var template in recurringInvoice)
                {
                    // One item per date from the generator, Pending until generateWorker reaches
                    // it; Frequency is read from the generator's Parameters after Generates runs.
                    invoiceGenerator.Generates(template).Select(x => new DocumentGenerationVM()
                    {
                        RecurringDocument = template,
                        ForDate = x,
                        Frequency = invoiceGenerator.Parameters.Frequency,
                        Status = GenerationStatus.Pending
                    }).ToList().ForEach(x =>
                    {
                        GeneratedInvoices.Add(x);
                        waitingQueue.Enqueue(x);

                    });
                }

                if (waitingQueue.Any())
                {
                    // Only the first item starts here; the rest are chained from
                    // generateWorker_RunWorkerCompleted.
                    generateWorker.RunWorkerAsync(waitingQueue.Dequeue());
                }
            }
        }

        #endregion

        #region PreviewCommand
        [Dependency]
        public GrasslandInteractionService InteractionService
        {
            get;
            set;
        }

        public ICommand PreviewCommand
        {
            get { return previewCommand ?? (previewCommand = new DelegateCommand<DocumentGenerationVM>(preview)); }
        }

        void preview(DocumentGenerationVM documentGeneration)
        {
            DocumentViewData documentViewData = new DocumentViewData();
            // Preview passes the in-memory Model, so a generated invoice can be shown before it is
            // saved.
            documentViewData.Data.Id = documentGeneration.Model.Id;

            documentViewData.Data.Model = documentGeneration.Model;
            documentViewData.Data.IsPreview = true;
            documentViewData.DocumentName = "Preview";

            NavigationService.RequestDocument(typeof(Invoice), documentViewData);
        }
        #endregion

        #region OpenCommand

        [Dependency]
        public GrasslandNavigationService NavigationService
        {
            get;
            set;
        }

        public ICommand OpenCommand
        {
            get
            {
                return openCommand ?? (openCommand = new DelegateCommand<DocumentGenerationVM>(open)); 
            }
        }

        void open(DocumentGenerationVM documentGeneration)
        {
            UriQuery query = new UriQuery();
            // Model.Id is the stored Id only after saveWorker_DoWork has replaced Model with the
            // Submit result.
            query.Add("id", documentGeneration.Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(InvoiceV), query);
        }

        public ICommand AcceptCommand
        {
            get
            {
                return acceptCommand ?? (acceptCommand = new DelegateCommand(Accept, CanAccept));
            }
        }

        void Accept()
        {
            // The Contains test stops a second click from queuing an item twice while it still
            // waits in savingQueue.
            GeneratedInvoices.Where(x => x.Status == GenerationStatus.Ready && !savingQueue.Contains(x)).ToList().ForEach(x => savingQueue.Enqueue(x));

            // If a save is running, its completion handler takes the next item instead, since
            // starting a busy worker throws.
            if (!saveWorker.IsBusy && savingQueue.Any())
            {
                saveWorker.RunWorkerAsync(savingQueue.Dequeue());
            }
        }

        bool CanAccept()
        {
            return GeneratedInvoices.Any(x => x.Status == GenerationStatus.Ready);
        }

        public ICommand RejectCommand
        {
            get
            {
                return rejectCommand ?? (rejectCommand = new DelegateCommand(Reject, CanReject));
            }
        }

        void Reject()
        {
            // Closes this view; saves already submitted are not undone here.
            NavigationService.RemoveActionView(this);
        }

        bool CanReject()
        {
            return true;
        }
        #endregion

        #region IsBusy
        bool isBusy;

        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }
        #endregion
    }
}
