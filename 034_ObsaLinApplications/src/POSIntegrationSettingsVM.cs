/*
 * Backs the POS settings screen: barcode, receipt printer and cash drawer options. Each setting
 * property reads and writes straight through the configuration manager, so nothing is cached in
 * the view model. RetrieveDevicesCommand asks the POS device service for its device names and
 * fills the two pick lists. SetDevicesCommand pushes the stored printer and drawer names to the
 * service. TestOpenDrawerCommand opens the drawer on a background task. Every service call goes
 * over WCF through the "grasslandpos" endpoint. When Address is set, the host part of that
 * endpoint is replaced.
 */
using Grassland.Enterprise.Domain;
using Grassland.POSDevice.Common;
using Grassland.Applications;
using Grassland.Infrastructure;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.ServiceModel;
using ObsaLin.Common;
using System.ComponentModel.DataAnnotations;

namespace ObsaLin.Applications
{
    public class POSIntegrationSettingsVM : Microsoft.Practices.Prism.ViewModel.NotificationObject
    {

        /// <summary>
        /// Set only when Retail.EnablePOSDevices is true at construction, and null otherwise.
        /// SetDevices returns early on null. openDrawer's catch-all catches the resulting exception
        /// and shows the "try again later" message.
        /// </summary>
        private ChannelFactory<IGrasslandPOSDeviceService> channelFactory;
        private List<string> receiptPrinterList;
        private List<string> cashDrawerList;

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }
        /// <summary>
        /// The constructor argument is assigned here, so the manager is usable below. Unity's
        /// [Dependency] injection then sets it again after construction, and InteractionService
        /// stays null until that happens.
        /// </summary>
        public POSIntegrationSettingsVM(IConfigurationManager configurationManager)
        {
            this.ConfigurationManager = configurationManager;
            // Each list is seeded with the stored name so the current choice shows before any
            // retrieval. If nothing is stored, the only entry is null.
            this.ReceiptPrinterList = new List<string>
            {
                this.ReceiptPrinterName,
            };

            this.CashDrawerList = new List<string>
            {
                this.CashDrawerName,
            };

            // Read once. Turning the setting on later does not create the factory until a new
            // instance is built.
            if (configurationManager.Set<CRMConfiguration>().Get<Boolean>(x => x.Retail.EnablePOSDevices))
            {
                this.channelFactory = new ChannelFactory<IGrasslandPOSDeviceService>("grasslandpos");
            }
        }

        public Boolean EnableBarcode
        {
            get
            {
                // Uses the typed CRMConfiguration path rather than a string key, and raises no
                // change notification when set.
                return ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Barcode.Enable);
            }
            set
            {
                ConfigurationManager.Set<CRMConfiguration>().Configure<bool>(x => x.Barcode.Enable, value);
            }
        }

        public Boolean EnableReceiptPrinter
        {
            get
            {
                return ConfigurationManager.Get<Boolean>("EnableReceiptPrinter");
            }
            set
            {
                ConfigurationManager.Configure<Boolean>("EnableReceiptPrinter", value, false);
                RaisePropertyChanged(() => EnableReceiptPrinter);
            }
        }

        public Boolean EnableCashDrawer
        {
            get
            {
                return ConfigurationManager.Get<Boolean>("EnableCashDrawer");
            }
            set
            {
                ConfigurationManager.Configure<Boolean>("EnableCashDrawer", value, false);
                RaisePropertyChanged(() => EnableCashDrawer);
            }
        }

        /// <summary>
        /// A host, optionally with a port, that replaces the host of the configured endpoint while
        /// keeping its path; see RetrieveDevices.
        /// </summary>
        [Display(Description = "Leave empty if default is used")]
        public string Address
        {
            get
            {
                return ConfigurationManager.Get<string>("POSDeviceServiceAddress");
            }
            set
            {
                ConfigurationManager.Configure<string>("POSDeviceServiceAddress", value, false);
            }
        }

        public string ReceiptPrinterName
        {
            get { return ConfigurationManager.Get<string>("ReceiptPrinterName"); }
            set
            {
                ConfigurationManager.Configure("ReceiptPrinterName", value, false);
            }
        }

        public string CashDrawerName
        {
            get { return ConfigurationManager.Get<string>("CashDrawerName"); }
            set
            {
                ConfigurationManager.Configure("CashDrawerName", value, false);
            }
        }

        #region RetrieveDevicesCommand

        DelegateCommand retrieveDevicesCommand;

        public ICommand RetrieveDevicesCommand
        {
            get
            {
                if (retrieveDevicesCommand == null)
                {
                    retrieveDevicesCommand = new DelegateCommand(RetrieveDevices, CanRetrieveDevices);
                }
                return retrieveDevicesCommand;
            }
        }

        void RetrieveDevices()
        {
            try
            {
                // A new local factory is built on each call, hiding the field. Retrieval therefore
                // works even when POS devices are disabled and the field is null.
                var channelFactory = new ChannelFactory<IGrasslandPOSDeviceService>("grasslandpos");
                if (!string.IsNullOrEmpty(this.Address))
                {
                    var uri = channelFactory.Endpoint.Address.Uri;
                    var newAddress = new EndpointAddress(new Uri("net.tcp://" + Address + uri.LocalPath), channelFactory.Endpoint.Address.Identity);
                    channelFactory.Endpoint.Address = newAddress;
                }
                var client = channelFactory.CreateChannel();
                // Each assignment raises a change notification. If the printer call then fails,
                // the drawer list has already been replaced.
                this.CashDrawerList = client.RetrieveDevices(POSDeviceType.CashDrawer).ToList();
                this.ReceiptPrinterList = client.RetrieveDevices(POSDeviceType.Printer).ToList();
            }
            catch (EndpointNotFoundException)
            {
                InteractionService.Error("Unable to connect to server. Please make sure 'Address' is valid.", "Error");
            }
            catch (Exception)
            {
                InteractionService.Error("Unable to connect to server. Please try again later.", "Error");
            }
        }

        /// <summary>
        /// Always executable. Connection failures are reported by RetrieveDevices itself.
        /// </summary>
        bool CanRetrieveDevices()
        {
            return true;
        }

        #endregion

        /// <summary>
        /// Binding updates only when the whole list is replaced, because the List&lt;string&gt;
        /// itself raises no change events.
        /// </summary>
        public List<string> ReceiptPrinterList
        {
            get { return receiptPrinterList; }
            set
            {
                this.receiptPrinterList = value;
                RaisePropertyChanged(() => ReceiptPrinterList);
            }
        }

        public List<string> CashDrawerList
        {
            get { return cashDrawerList; }
            set
            {
                this.cashDrawerList = value;
                RaisePropertyChanged(() => CashDrawerList);
            }
        }

        public int Width
        {
            get { return ConfigurationManager.Get<int>("ReceiptWidth"); }
            set
            {
                ConfigurationManager.Configure<int>("ReceiptWidth", value, false);
            }
        }

        [DataType(DataType.MultilineText)]
        public string Header
        {
            get { return ConfigurationManager.Get<string>("ReceiptHeader"); }
            set
            {
                ConfigurationManager.Configure<string>("ReceiptHeader", value, false);
            }
        }

        [DataType(DataType.MultilineText)]
        public string Footer
        {
            get { return ConfigurationManager.Get<string>("ReceiptFooter"); }
            set
            {
                ConfigurationManager.Configure<string>("ReceiptFooter", value, false);
            }
        }

        #region SetDevicesCommand

        DelegateCommand setDevicesCommand;

        public ICommand SetDevicesCommand
        {
            get
            {
                if (setDevicesCommand == null)
                {
                    setDevicesCommand = new DelegateCommand(SetDevices);
                }
                return setDevicesCommand;
            }
        }

        /// <summary>
        /// Does nothing when POS devices were disabled at construction. Names are read from the
        /// same keys that ReceiptPrinterName and CashDrawerName write. Service exceptions are not
        /// caught here.
        /// </summary>
        void SetDevices()
        {
            if (channelFactory == null)
                return;
            var client = retrievePOSClient();

            if (this.EnableCashDrawer)
            {
                client.SetCashDrawer(ConfigurationManager.Get<string>("CashDrawerName"));
            }
            if (this.EnableReceiptPrinter)
            {
                client.SetPrinter(ConfigurationManager.Get<string>("ReceiptPrinterName"));
            }
        }

        /// <summary>
        /// Rewrites the shared factory's endpoint on each call when an address is stored. An empty
        /// address leaves whatever endpoint the factory already holds. If the field is null,
        /// CreateChannel throws.
        /// </summary>
        private Grassland.POSDevice.Common.IGrasslandPOSDeviceService retrievePOSClient()
        {
            string address = ConfigurationManager.Get<string>("POSDeviceServiceAddress");
            if (!string.IsNullOrEmpty(address) && channelFactory != null)
            {
                var uri = channelFactory.Endpoint.Address.Uri;
                var newAddress = new EndpointAddress(new Uri("net.tcp://" + address + uri.LocalPath), channelFactory.Endpoint.Address.Identity);
                channelFactory.Endpoint.Address = newAddress;
            }
            return channelFactory.CreateChannel();
        }

        #endregion

        #region TestOpenDrawerCommand

        DelegateCommand testOpenDrawerCommand;

        public ICommand TestOpenDrawerCommand
        {
            get
            {
                if (testOpenDrawerCommand == null)
                {
                    testOpenDrawerCommand = new DelegateCommand(TestOpenDrawer, CanTestOpenDrawer);
                }
                return testOpenDrawerCommand;
            }
        }

        /// <summary>
        /// Does nothing unless the drawer is enabled and named. The service call runs on a
        /// thread-pool task, so the UI is not blocked, and errors are reported from that task.
        /// </summary>
        void TestOpenDrawer()
        {
            var enableCashDrawer = ConfigurationManager.Get<Boolean>("EnableCashDrawer");
            if (enableCashDrawer)
            {
                var cashDrawerName = ConfigurationManager.Get<string>("CashDrawerName");
                if (!String.IsNullOrEmpty(cashDrawerName))
                    Task.Factory.StartNew(() => this.openDrawer());
            }
        }

        bool CanTestOpenDrawer()
        {
            return true;
        }

        #endregion

        /// <summary>
        /// The bare catch also covers the null-factory case. An unreachable endpoint gets the more
        /// specific message.
        /// </summary>
        private void openDrawer()
        {
            try
            {
                var client = retrievePOSClient();
                client.OpenCashDrawer();
            }
            catch (EndpointNotFoundException)
            {
                InteractionService.Error("Unable to connect to POS Devices. Please make sure 'Address' is valid.", "Error");
            }
            catch
            {
                InteractionService.Error("Unable to connect to POS Devices. Please try again later.", "Error");
            }
        }
    }
}
