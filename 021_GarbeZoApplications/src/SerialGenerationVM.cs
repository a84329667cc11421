/*
 * Generates a run of new serial numbers, skips any that already exist as stock serials, and prints
 * them as barcode labels. The constructor picks the first candidate from the stored latest serial
 * number and the configured format. NextCommand fills serialsGenerated, Excepts, Until and
 * UseTill. Print and accept both write UseTill back to configuration, so the next session starts
 * after the last number used. PrintCommand is only enabled once NextCommand has produced at least
 * one serial, because canPrint reads the serialsGenerated list that Next builds.
 */
using Grassland.Infrastructure.Event;
using Grassland.Applications;
using ObsaLin.Common.DocumentGeneration;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using GarbeZo.Common;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ZXing;

namespace GarbeZo.Applications
{
    [QuickPropertyChanged]
    public class SerialGenerationVM : NotificationObject, INotifyPropertyChangedAmendment
    {
        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public IServiceBase<StockSerial> StockSerials { get; set; }

        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IServiceBase<SerialNumber> SerialNumbers { get; set; }

        [RaiseChanged]
        public int StartFrom { get; set; }

        [RaiseChanged]
        public string NextSerial { get; set; }

        [RaiseChanged]
        public string Until { get; set; }

        [RaiseChanged]
        public int UseTill { get; set; }

        List<string> serialsGenerated;

        [RaiseChanged]
        public List<string> Excepts { get; set; }

        [RaiseChanged]
        public int NumberOfSerialNeeded { get; set; }

        public bool PrintBarCode { get; set; }

        public string ViewName { get { return "Serial Generation"; } }

        /// <summary>
        /// Worked example: if the latest record's LatestSerialNumber is 41, StartFrom becomes 42,
        /// NextSerial becomes "000042" with the default format, and UseTill becomes 41. If GetItem
        /// returns null, StartFrom stays 0 and UseTill becomes -1.
        /// </summary>
        public SerialGenerationVM(IConfigurationManager configurationManager, IServiceBase<StockSerial> stockSerials, IServiceBase<SerialNumber> serialNumbers)
        {
            var latest = serialNumbers.GetItem(null);
            if (latest != null)
            {
                StartFrom = latest.LatestSerialNumber + 1;
            }

            // The format gets the number as {0} and DateTime.Now as {1}, so a configured format
            // may include the date. An empty setting falls back to six zero-padded digits.
            var format = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Serial.Format);
            if (string.IsNullOrEmpty(format))
                format = "{0:D6}";

            NextSerial = string.Format(format, StartFrom, DateTime.Now);

            UseTill = StartFrom - 1;

            // PrintBarCode is only read here for display. print reads the same setting again from
            // configuration.
            PrintBarCode = configurationManager.Set<ERPConfiguration>().Get(x => x.SerialGeneration.PrintBarcode);
        }

        ICommand nextCommand;

        public ICommand NextCommand
        {
            get
            {
                return nextCommand ?? (nextCommand = new DelegateCommand(Next, canNext));
            }
        }

        /// <summary>
        /// Walks upward from StartFrom until NumberOfSerialNeeded free serials are collected. Each
        /// candidate that matches an existing StockSerial goes to Excepts instead. Example:
        /// StartFrom 10, three needed, and 11 already exists: the result is 10, 12 and 13, Excepts
        /// holds 11, and Until and UseTill end at 13. StartFrom itself is not advanced, so running
        /// Next again starts from the same number and replaces the previous list. A count of zero
        /// or less leaves every field unchanged.
        /// </summary>
        private void Next()
        {
            if (NumberOfSerialNeeded > 0)
            {
                int startFrom = StartFrom;

                var format = ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.Serial.Format);
                if (string.IsNullOrEmpty(format))
                    format = "{0:D6}";

                List<string> excepts = new List<string>();

                serialsGenerated = new List<string>();
                while (serialsGenerated.Count < NumberOfSerialNeeded)
                {
                    // The candidate string is formatted again on each use with a fresh
                    // DateTime.Now. The query, the except entry and the generated entry are
                    // therefore built separately.
                    var stockSerials = StockSerials.GetCollection(string.Format("it.Serial = '{0}'", string.Format(format, startFrom, DateTime.Now)));

                    if (stockSerials.Count() > 0)//filter out; not necessary to add
                    {
                        excepts.Add(string.Format(format, startFrom, DateTime.Now));
                    }
                    else
                    {
                        serialsGenerated.Add(string.Format(format, startFrom, DateTime.Now));
                    }

                    startFrom++;
                }

                // Until and UseTill describe the last candidate tried, whether it was kept or
                // skipped.
                Until = string.Format(format, startFrom - 1, DateTime.Now);

                UseTill = startFrom - 1;

                Excepts = excepts;
            }
        }

        private bool canNext()
        {
            return true;
        }

        [Dependency]
        public IEventAggregator EventManager { get; set; }

        ICommand printCommand;

        public ICommand PrintCommand
        {
            get
            {
                return printCommand ?? (printCommand = new DelegateCommand(print, canPrint));
            }
        }

        private bool canPrint()
        {
            return serialsGenerated != null && serialsGenerated.Count > 0;
        }

        /// <summary>
        /// The UseTill high-water mark is saved before anything is printed. Configuration is
        /// therefore advanced even if printing later throws.
        /// </summary>
        private void print()
        {
            ConfigurationManager.Set<EnterpriseConfiguration>().Configure(x => x.Serial.InternalSimpleSerial, UseTill);
            ConfigurationManager.Save();

            var printerName = ConfigurationManager.Set<ERPConfiguration>().Get(x => x.SerialGeneration.PrintSettings.PrinterName);

            // Each serial becomes one label carrying its own rendered barcode image.
            var contents = (from item in serialsGenerated
                            select prepareBarcodeSticker(item))
                            .ToList();

            var sticker = Container.Resolve<BarcodeLabelDocumentGenerator>().PrepareDataForTemplate(contents);
            sticker.DocumentName = "Barcode";

            var data = new Tuple<DocumentGenerationData, DocumentViewData>(sticker, new DocumentViewData() { DocumentName = "Test" });

            // If the PrintBarcode setting is on, the labels go straight to the configured printer.
            // Otherwise the generated document is published with ShowTemplatedDocumentEvent for
            // display.
            if (ConfigurationManager.Set<ERPConfiguration>().Get(x => x.SerialGeneration.PrintBarcode))
            {
                Container.Resolve<DirectPrintingManager>().PrintingBarCode(sticker, printerName);
            }
            else
            {
                EventManager.GetEvent<ShowTemplatedDocumentEvent>().Publish(data);
            }
        }

        /// <summary>
        /// Renders the content as a 400x100 CODE_128 barcode with PureBarcode set, so no
        /// human-readable text is drawn under the bars. The image is stored as JPEG bytes in
        /// Picture, and the label is stamped with the current time.
        /// </summary>
        private BarcodeLabelData prepareBarcodeSticker(string content)
        {
            BarcodeLabelData data = new BarcodeLabelData { Content = content, Date = DateTime.Now };

            var barcodeGenerator = new BarcodeWriter();
            barcodeGenerator.Format = BarcodeFormat.CODE_128;
            barcodeGenerator.Options = new ZXing.Common.EncodingOptions
            {
                Height = 100,
                Width = 400,
                PureBarcode = true
            };

            var image = barcodeGenerator.Write(data.Content);

            var stream = new System.IO.MemoryStream();
            image.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);

            stream.Position = 0;

            data.Picture = stream.ToArray();

            return data;
        }

        ICommand acceptCommand;

        public ICommand AcceptCommand
        {
            get
            {
                return acceptCommand ?? (acceptCommand = new DelegateCommand(accept, canAccept));
            }
        }
        /// <summary>
        /// Saves UseTill and then closes the view. Accepting without running Next writes back
        /// StartFrom - 1, the value set in the constructor.
        /// </summary>
        private void accept()
        {
            ConfigurationManager.Set<EnterpriseConfiguration>().Configure(x => x.Serial.InternalSimpleSerial, UseTill);
            ConfigurationManager.Save();

            NavigationService.RemoveActionView(typeof(SerialGenerationV));
        }

        private bool canAccept()
        {
            return true;
        }

        ICommand rejectCommand;

        public ICommand RejectCommand
        {
            get
            {
                return rejectCommand ?? (rejectCommand = new DelegateCommand(reject, canReject));
            }
        }

        /// <summary>
        /// Closes the view without saving, so configuration keeps its previous serial position.
        /// </summary>
        private void reject()
        {
            NavigationService.RemoveActionView(typeof(SerialGenerationV));
        }

        private bool canReject()
        {
            return true;
        }

        /// <summary>
        /// Forwards to NotificationObject's RaisePropertyChanged. The explicit interface member
        /// below raises an already-built args object through NotifyHelper instead.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName) { this.RaisePropertyChanged(propertyName); }
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args) { NotifyHelper.RaiseArgEvent(this, args); }
    }
}
