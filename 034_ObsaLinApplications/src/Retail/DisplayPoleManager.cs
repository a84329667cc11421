/*
 * Drives a serial customer display pole through a single lazily created instance whose constructor
 * reads the COM port and every command string from configuration but opens nothing. Initialize
 * opens the port at 2400 baud and sends the initialize and clear-light commands, and only after it
 * succeeds do the display methods and Clear send anything. Each display method lights an
 * indicator, then encodes the amount as ASCII hex and inserts it into the DisplayNumberCommand
 * format. sendCommand turns each hex command into raw bytes for the port. DisplayBalance also
 * starts a one-shot timer that clears the pole five seconds later.
 */
using ObsaLin.Common;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.MRP.Common;
using Grassland.Services;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;

namespace ObsaLin.Applications.Retail
{
    public class DisplayPoleManager
    {
        /// <summary>
        /// Lazy&lt;T&gt; builds the instance once, on the first read of Instance, and by default
        /// does so in a thread-safe way.
        /// </summary>
        private static readonly Lazy<DisplayPoleManager> lazy = new Lazy<DisplayPoleManager>(() => new DisplayPoleManager());
        private SerialPort serialPort;
        private Timer timer;
        /// <summary>
        /// Set only at the end of a successful Initialize, so the display methods stay no-ops while
        /// the port is not open and ready.
        /// </summary>
        private bool initialized;
        private Queue<string> commands;

        public ExceptionManager ExceptionManager { get; set; }
        /// <summary>
        /// The command properties hold hex text, two digits per byte, as stringToByteArray expects;
        /// DisplayNumberCommand must also contain a {0} placeholder for the encoded number.
        /// </summary>
        public string InitializeCommand { get; set; }
        public string ClearCommand { get; set; }
        public string DisplayNumberCommand { get; set; }
        public string UnitPriceLightCommand { get; set; }
        public string TenderLightCommand { get; set; }
        public string TotalLightCommand { get; set; }
        public string BalanceLightCommand { get; set; }
        public string ClearLightCommand { get; set; }

        #region Constructor
        public static DisplayPoleManager Instance
        {
            get
            {
                return lazy.Value;
            }
        }

        /// <summary>
        /// Resolving through ServiceLocator means the container must be configured before Instance
        /// is first read.
        /// </summary>
        private DisplayPoleManager()
        {
            this.ExceptionManager = ServiceLocator.Current.GetInstance<ExceptionManager>();
            var configurationManager = ServiceLocator.Current.GetInstance<IConfigurationManager>();

            var comPort = configurationManager.Set<CRMConfiguration>().Get<string>(x => x.Retail.POSDevice.DisplayPole.ComPort);
            this.serialPort = new SerialPort(comPort);
            this.serialPort.BaudRate = 2400;

            this.InitializeCommand = configurationManager.Set<CRMConfiguration>().Get<string>(x => x.Retail.POSDevice.DisplayPole.Command.Initialize);
            this.ClearCommand = configurationManager.Set<CRMConfiguration>().Get<string>(x => x.Retail.POSDevice.DisplayPole.Command.Clear);
            this.DisplayNumberCommand = configurationManager.Set<CRMConfiguration>().Get<string>(x => x.Retail.POSDevice.DisplayPole.Command.DisplayNumber);
            this.UnitPriceLightCommand = configurationManager.Set<CRMConfiguration>().Get<string>(x => x.Retail.POSDevice.DisplayPole.Command.UnitPriceLight);
            this.TenderLightCommand = configurationManager.Set<CRMConfiguration>().Get<string>(x => x.Retail.POSDevice.DisplayPole.Command.TenderLight);
            this.TotalLightCommand = configurationManager.Set<CRMConfiguration>().Get<string>(x => x.Retail.POSDevice.DisplayPole.Command.TotalLight);
            this.BalanceLightCommand = configurationManager.Set<CRMConfiguration>().Get<string>(x => x.Retail.POSDevice.DisplayPole.Command.BalanceLight);
            this.ClearLightCommand = configurationManager.Set<CRMConfiguration>().Get<string>(x => x.Retail.POSDevice.DisplayPole.Command.ClearLight);

            // One-shot 5000 ms timer used only by DisplayBalance: AutoReset false makes it fire a
            // single time per Start.
            this.timer = new Timer();
            this.timer.Interval = 5000;
            this.timer.AutoReset = false;
            this.timer.Elapsed += timer_Elapsed;
        }
        #endregion
        #region Time Method
        /// <summary>
        /// Runs on a thread-pool thread, so Clear writes to the port from outside the caller's
        /// thread.
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.timer.Stop();
            this.Clear();
        }
        #endregion
        #region Operation Method
        /// <summary>
        /// Returns at once if already initialized; if opening the port or a send fails, initialized
        /// stays false, so a later call can try again.
        /// </summary>
        public void Initialize()
        {
            try
            {
                if (this.initialized)
                {
                    return;
                }

                // Exceptions are first handled by the "GrasslandPolicy" policy, and anything it
                // rethrows is absorbed by the empty catch, so Initialize never throws to the
                // caller.
                this.ExceptionManager.Process(() =>
                {
                    if (serialPort != null && !serialPort.IsOpen)
                    {
                        serialPort.Open();
                    }

                    this.sendCommand(this.InitializeCommand);
                    this.sendCommand(this.ClearLightCommand);
                    initialized = true;
                }, "GrasslandPolicy");
            }
            catch { }
        }

        public void DisplayUnitPrice(decimal unitPrice)
        {
            if (!initialized)
            {
                return;
            }

            // The indicator light is sent even when DisplayNumberCommand is empty, in which case
            // no number follows.
            sendCommand(UnitPriceLightCommand);

            if (!string.IsNullOrEmpty(this.DisplayNumberCommand))
            {
                // F2 gives exactly two decimals using the current culture: 12.5 becomes "12.50",
                // and each character's code is written as two hex digits, giving "31322E3530". A
                // culture with a comma separator would produce "2C" instead of "2E".
                var unitPriceString = unitPrice.ToString("F2");
                var unitPriceHexCommand = string.Join(string.Empty, unitPriceString.Select(x => ((Int32)x).ToString("X2")));
                sendCommand(string.Format(this.DisplayNumberCommand, unitPriceHexCommand));
            }
        }

        public void DisplayPrice(decimal price)
        {
            if (!initialized)
            {
                return;
            }
        }

        public void DisplayTotal(decimal total)
        {
            if (!initialized)
            {
                return;
            }

            sendCommand(TotalLightCommand);

            if (!string.IsNullOrEmpty(this.DisplayNumberCommand))
            {
                var totalString = total.ToString("F2");
                var totalHexCommand = string.Join(string.Empty, totalString.Select(x => ((Int32)x).ToString("X2")));

                // The number is written about 300 ms after the light command on a background task,
                // so this method returns before the number reaches the port.
                Task.Factory.StartNew(() =>
                {
                    System.Threading.Thread.Sleep(300);
                }).ContinueWith(x =>
                {
                    sendCommand(string.Format(this.DisplayNumberCommand, totalHexCommand));
                });
            }
        }

        public void DisplayTender(decimal tender)
        {
            Console.WriteLine("DisplayTender: " + tender);
            if (!initialized)
            {
                return;
            }
            sendCommand(TenderLightCommand);

            if (!string.IsNullOrEmpty(this.DisplayNumberCommand))
            {
                var tenderString = tender.ToString("F2");
                var tenderHexCommand = string.Join(string.Empty, tenderString.Select(x => ((Int32)x).ToString("X2")));

                // Same delayed send as DisplayTotal: the tender amount follows the tender light
                // after about 300 ms on a background thread.
                Task.Factory.StartNew(() =>
                {
                    System.Threading.Thread.Sleep(300);
                }).ContinueWith(x =>
                {
                    sendCommand(string.Format(this.DisplayNumberCommand, tenderHexCommand));
                });
            }
        }

        public void DisplayBalance(decimal balance)
        {
            if (!initialized)
            {
                return;
            }

            sendCommand(BalanceLightCommand);

            if (!string.IsNullOrEmpty(this.DisplayNumberCommand))
            {
                var balanceString = balance.ToString("F2");
                var balanceHexCommand = string.Join(string.Empty, balanceString.Select(x => ((Int32)x).ToString("X2")));
                sendCommand(string.Format(this.DisplayNumberCommand, balanceHexCommand));
            }

            // After the balance appears, the timer clears the pole about five seconds later
            // through timer_Elapsed.
            this.timer.Start();
        }

        /// <summary>
        /// Turns the indicator lights off before sending the clear-screen command.
        /// </summary>
        public void Clear()
        {
            if (!initialized)
            {
                return;
            }
            sendCommand(ClearLightCommand);
            sendCommand(ClearCommand);
        }
        #endregion
        #region Supporting Method
        /// <summary>
        /// Null or empty commands are skipped, so an unconfigured command is silently not sent;
        /// every failure, including a parse error in the hex text, is handled by the policy and
        /// then swallowed.
        /// </summary>
        private void sendCommand(string command)
        {
            try
            {
                this.ExceptionManager.Process(() =>
                {
                    if (!string.IsNullOrEmpty(command))
                    {
                        var bytes = stringToByteArray(command);
                        serialPort.Write(bytes, 0, bytes.Length);
                    }
                }, "GrasslandPolicy");
            }
            catch { }
        }

        /// <summary>
        /// Reads the text two characters at a time from each even index, parsing each pair as base
        /// 16: "1B40" gives {0x1B, 0x40}. Odd-length or non-hex text throws here.
        /// </summary>
        private static byte[] stringToByteArray(string hex)
        {
            return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                             .ToArray();
        }

        /// <summary>
        /// Closes the port when it is open; it does not reset initialized.
        /// </summary>
        internal void Close()
        {
            if (serialPort != null && serialPort.IsOpen)
            {
                serialPort.Close();
            }
        }
        #endregion
    }
}
