/*
 * Keeps the floor plan's live table state in step with orders and time, and keeps that state on
 * disk. Load builds the tables from the first stored layout, then replaces them with the state
 * saved in POSData.temp in the local data folder. A 5-second timer calls Save to write that state
 * back. Order events, timeouts, the restore step and CloseOrderPoint all pass through Refresh,
 * which sets each table's status. When KTV integration is on, Refresh compares the table's EndTime
 * with the reminder and allowance windows. It then starts background HTTP GETs built from
 * BaseAddress, a configured path and the table's Payload.
 */
namespace Grassland.Business.FNB.Applications
{
    using Grassland.Applications;
    using ObsaLin.Applications;
    using ObsaLin.Applications.Retail;
    using Domains;
    using Foundation;
    using Infrastructure;
    using Microsoft.Practices.Prism.ViewModel;
    using Microsoft.Practices.Unity;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using Xceed.Wpf.Toolkit;
    using Microsoft.Practices.Prism.Events;
    using MessageBox = Xceed.Wpf.Toolkit.MessageBox;
    using Timer = System.Timers.Timer;

    /// <summary>
    /// Floor-plan view model. It builds table view models from the stored layout and restores their
    /// live state from a local file. It moves each table between Open (available), Active (in
    /// use), Blocked and Pending (expired), and calls the outside booking system at start,
    /// reminder and end. Orders sent or confirmed from the order app (POSSubmissionEvent,
    /// POSConfirmEvent) go onto the table they name.
    /// </summary>
    public class OrderPointsLayoutVM : NotificationObject, IOrderPointLayout, IDisposable
    {
        /// <summary>
        /// Raises Elapsed every 5000 ms to call Save. Dispose and Close both stop and dispose it.
        /// </summary>
        private Timer timer;
        public int OrderPointHeight { get; set; }
        public int OrderPointWidth { get; set; }
        /// <summary>
        /// Minutes after EndTime before a table counts as expired. For example, with EndTime 20:00
        /// and 10 here, Refresh expires the table after 20:10.
        /// </summary>
        public double AllowanceTime { get; set; }
        /// <summary>
        /// Computed on each read. The half-second interval raises PropertyChanged for it so that
        /// bound clocks update.
        /// </summary>
        public DateTime CurrentDateTime => DateTime.Now;
        public bool EnableKTVIntegration { get; set; }
        /// <summary>
        /// This and the two paths below are joined as plain text between BaseAddress and the
        /// table's Payload. Refresh skips a call whose path is empty.
        /// </summary>
        public string InvokeExternalStart { get; set; }
        public string InvokeExternalEnd { get; set; }
        public string InvokeReminder { get; set; }
        /// <summary>
        /// The reminder is sent once the clock passes EndTime minus this many minutes. For example,
        /// with EndTime 21:00 and 15 here, it is sent after 20:45.
        /// </summary>
        public int RemindBeforeMinutes { get; set; }
        public string BaseAddress { get; set; }
        /// <summary>
        /// When set, a table that has an EndTime and is not yet expired becomes Active even with no
        /// items ordered.
        /// </summary>
        public bool PayFirst { get; set; }
        [Dependency]
        public ILocalSettingsManager LocalSettingsManager { get; set; }

        public OrderPointsLayoutVM(IServiceBase<Layout> service
            , ILocalSettingsManager localSettingsManager
            , IConfigurationManager configurationManager
            , IEventAggregator eventService)
        {
            // Set before Load because Load reads CurrentDataFolder to find the restore file.
            LocalSettingsManager = localSettingsManager;
            this.Service = service;
            this.OrderPointHeight = configurationManager.Set<FNBConfiguration>().Get<int>(x => x.Layout.OrderPoint.Height);
            this.OrderPointWidth = configurationManager.Set<FNBConfiguration>().Get<int>(x => x.Layout.OrderPoint.Width);
            this.EnableKTVIntegration = configurationManager.Set<FNBConfiguration>().Get<bool>(x => x.KTV.Enable);
            this.AllowanceTime = configurationManager.Set<FNBConfiguration>().Get<double>(x => x.KTV.AllowanceTime);
            this.InvokeExternalStart = configurationManager.Set<FNBConfiguration>().Get<string>(x => x.KTV.InvokeExternalStart);
            this.InvokeExternalEnd = configurationManager.Set<FNBConfiguration>().Get<string>(x => x.KTV.InvokeExternalEnd);
            this.InvokeReminder = configurationManager.Set<FNBConfiguration>().Get<string>(x => x.KTV.InvokeReminder);
            this.RemindBeforeMinutes = configurationManager.Set<FNBConfiguration>().Get<int>(x => x.KTV.RemindBeforeMinutes);
            this.BaseAddress = configurationManager.Set<FNBConfiguration>().Get<string>(x => x.KTV.BaseAddress);
            this.PayFirst = configurationManager.Set<FNBConfiguration>().Get<bool>(x => x.KTV.PayFirst);
            // Runs after every setting is read, because the restore step in Load calls Refresh,
            // which depends on them.
            this.Load();
            // Ticks twice a second on the Rx default scheduler, not the UI thread, and skips the
            // tables while OrderPoints is still null.
            Observable.Interval(TimeSpan.FromSeconds(0.5))
            .Subscribe(x =>
            {
                if (this.OrderPoints != null)
                {
                    // ToList takes a snapshot first, so only tables with HasCall set at that
                    // moment get RefreshCallTime.
                    this.OrderPoints.Where(y => y.HasCall).ToList().ForEach(y => y.RefreshCallTime());
                }

                this.RaisePropertyChanged(nameof(this.CurrentDateTime));
            });

            this.timer = new Timer(5000);
            this.timer.Elapsed += this.timer_Elapsed;
            this.timer.Start();

            // Submission and confirmation events both go to ordered, so both add their carts to
            // the named table in the same way.
            eventService.GetEvent<TimeoutEvent>().Subscribe(this.timeOut);
            eventService.GetEvent<POSSubmissionEvent>().Subscribe(this.ordered);
            eventService.GetEvent<POSConfirmEvent>().Subscribe(this.ordered);
        }

        /// <summary>
        /// The carts are added to the items the numbered table has ordered, and the table is
        /// refreshed.
        /// </summary>
        private void ordered(Tuple<List<CartListItem>, int> order)
        {
            // Item2 is the table number. When no table has that number the order is dropped.
            var orderPoint = this.RetrieveOrderPoint(order.Item2);

            if (orderPoint != null)
            {
                // The carts are appended, not replaced, so repeated events add up. Refresh then
                // recomputes the status from the full list.
                order.Item1.ForEach(orderPoint.ItemsOrdered.Add);
                this.Refresh(orderPoint);
            }
        }

        private void timeOut(OrderPointVM orderPoint)
        {
            this.Refresh(orderPoint);
        }

        private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.Save();
        }

        public event Action<IOrderPoint> OrderPointSelected;
        [Dependency]
        public IServiceBase<Layout> Service { get; set; }

        /// <summary>
        /// The stored layout. Load replaces it with an empty Layout when none is stored, and
        /// SetDecoder writes ImageType onto it.
        /// </summary>
        public Layout Model { get; set; }
        private BitmapSource layoutImage;

        public BitmapSource LayoutImage
        {
            get { return this.layoutImage; }

            set
            {
                this.layoutImage = value;

                this.RaisePropertyChanged(() => this.LayoutImage);
            }
        }
        private ObservableCollection<OrderPointVM> orderPoints;

        public ObservableCollection<OrderPointVM> OrderPoints
        {
            get { return this.orderPoints; }

            set
            {
                this.orderPoints = value;

                this.RaisePropertyChanged(() => this.OrderPoints);
            }
        }

        /// <summary>
        /// Builds a new list on each read, and returns an empty list before any tables exist.
        /// </summary>
        public List<IOrderPoint> CurrentOrderPoints
        {
            get
            {
                return this.OrderPoints == null ? new List<IOrderPoint>() : this.OrderPoints.OfType<IOrderPoint>().ToList();
            }
        }
        private ObservableCollection<OrderPoint> takeAways;

        public ObservableCollection<OrderPoint> TakeAways
        {
            get { return this.takeAways; }

            set
            {
                this.takeAways = value;

                this.RaisePropertyChanged(() => this.TakeAways);
            }
        }

        public void Load()
        {
            // Only the first layout in the "OrderPoints" collection is used.
            this.Model = this.Service.GetCollection(null, "OrderPoints").FirstOrDefault();

            if (this.Model == null)
            {
                // With no stored layout, OrderPoints stays null unless the restore file supplies
                // tables.
                this.Model = new Layout();
            }
            else
            {
                // Hidden entries are left out, and NonFunctional entries start Blocked. Times and
                // ordered items start empty until the restore step fills them.
                this.OrderPoints = new ObservableCollection<OrderPointVM>(
                    this.Model.OrderPoints.Where(x => !x.Hide)
                                            .Select(x => new OrderPointVM
                                            {
                                                Number = x.Number,
                                                Left = x.Left,
                                                Top = x.Top,
                                                Name = x.Name,
                                                Payload = x.Payload,
                                                Status = x.NonFunctional ? OrderPointStatus.Blocked : OrderPointStatus.Open,
                                            }).ToList());

                if (this.Model.Image != null)
                {
                    this.loadImage();
                }
            }

            // Save writes to the same path, so this reads back the last saved state.
            var path = Path.Combine(LocalSettingsManager.CurrentDataFolder, "POSData.temp");

            if (File.Exists(path))
            {
                var content = File.ReadAllText(path);
                // A deferred query, so it is evaluated again on each Any call below.
                var ids = this.Model
                              .OrderPoints
                              .Where(x => x.NonFunctional);

                try
                {
                    // If this succeeds, the restored collection replaces the layout-built one, and
                    // its positions and names come from the file.
                    var restored = JsonConvert.DeserializeObject<ObservableCollection<OrderPointVM>>(content);

                    if (restored != null)
                    {
                        restored.ToList().ForEach(
                            x =>
                            {
                                try
                                {
                                    // Each restored table is re-evaluated so that sessions that
                                    // ran out while the app was closed expire. A failure on one
                                    // table is logged and the others still load.
                                    this.Refresh(x);
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine($"{DateTime.Now} {ex}");
                                }

                                // Runs after Refresh, so a table the layout marks NonFunctional
                                // ends Blocked whatever Refresh set.
                                if (ids.Any(y => y.Number == x.Number))
                                {
                                    x.Status = OrderPointStatus.Blocked;
                                }
                            });

                        this.OrderPoints = restored;
                    }
                }
                catch (Exception ex)
                {
                    // A malformed file is logged and the tables built from the layout are kept.
                    Console.WriteLine($"{DateTime.Now} {ex}");
                }
            }
        }

        /// <summary>
        /// Rejects files over 5 * 1024 * 1024 = 5,242,880 bytes before decoding. An unsupported
        /// extension raises ArgumentException from SetDecoder, which is shown to the user.
        /// </summary>
        private void loadImage(string path)
        {
            using (var fs = File.Open(path, FileMode.Open))
            {
                if (fs.Length > 5 * 1024 * 1024)
                {
                    MessageBox.Show("Image size must be less than 5mb.");

                    return;
                }

                try
                {
                    var decoder = this.SetDecoder(fs, path);

                    var memoryStream = new MemoryStream();

                    // The decoder has read from the stream, so it is rewound before the raw bytes
                    // are copied.
                    fs.Position = 0;
                    fs.CopyTo(memoryStream);

                    // The file bytes are stored as they are, not re-encoded, so loadImage() can
                    // decode them later using ImageType.
                    this.Model.Image = memoryStream.ToArray();

                    this.LayoutImage = decoder.Frames[0];
                }
                catch (ArgumentException ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Takes either a file path, matched on its ending, or a stored MIME type, so both the file
        /// load and the stored-bytes load share it. The match is case-sensitive, so "plan.PNG"
        /// raises ArgumentException.
        /// </summary>
        private BitmapDecoder SetDecoder(Stream stream, string path)
        {
            if(path.EndsWith(".jpg") || path.EndsWith(".jpeg") || path == "image/jpeg")
            {
                this.Model.ImageType = "image/jpeg";

                return new JpegBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            }

            if(path.EndsWith("png") || path == "image/png")
            {
                this.Model.ImageType = "image/png";

                return new PngBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            }

            if(path.EndsWith("gif") || path == "image/gif")
            {
                this.Model.ImageType = "image/gif";

                return new GifBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            }

            if(path.EndsWith("bmp") || path == "image/bmp")
            {
                this.Model.ImageType = "image/bmp";

                return new BmpBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            }

            throw new ArgumentException("File format not supported");
        }

        /// <summary>
        /// Rebuilds LayoutImage from Model.Image, using the MIME type that SetDecoder stored in
        /// ImageType.
        /// </summary>
        private void loadImage()
        {
            try
            {
                var stream = new MemoryStream(this.Model.Image);
                var decoder = this.SetDecoder(stream, this.Model.ImageType);
                
                this.LayoutImage = decoder.Frames[0];
            }
            catch (ArgumentException ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        private ICommand selectTableCommand;

        public ICommand SelectTableCommand
        {
            get
            {
                // Created on first read and reused afterwards.
                return this.selectTableCommand ?? (this.selectTableCommand = new DelegateCommand<OrderPointVM>(this.SelectTable));
            }
        }

        /// <summary>
        /// Nothing happens when no handler is attached.
        /// </summary>
        public void SelectTable(OrderPointVM table)
        {
            if (this.OrderPointSelected != null)
            {
                this.OrderPointSelected(table);
            }
        }

        private ICommand selectTakeAwayCommand;

        public ICommand SelectTakeAwayCommand
        {
            get
            {
                return this.selectTakeAwayCommand ?? (this.selectTakeAwayCommand = new DelegateCommand<OrderPointVM>(this.SelectTakeAway));
            }
        }

        public void SelectTakeAway(OrderPointVM takeAway)
        {
        }

        /// <summary>
        /// Returns the first table with that number, or null.
        /// </summary>
        public IOrderPoint RetrieveOrderPoint(int number)
        {
            return this.OrderPoints.FirstOrDefault(x => x.Number == number);
        }

        /// <summary>
        /// Only OrderPointVM instances change; any other IOrderPoint is ignored. Without KTV
        /// integration, ordered items alone decide between Active and Open.
        /// </summary>
        public void Refresh(IOrderPoint orderPoint)
        {
            if (orderPoint != null && orderPoint is OrderPointVM)
            {
                var orderPointVM = orderPoint as OrderPointVM;

                if (this.EnableKTVIntegration == true)
                {
                    // Refresh never moves a table out of Pending.
                    if (orderPointVM.Status == OrderPointStatus.Pending)
                    {
                        return;
                    }

                    if (orderPointVM.EndTime.HasValue)
                    {
                        if (!string.IsNullOrEmpty(this.InvokeReminder))
                        {
                            // The Reminded flag limits this to one reminder per session.
                            if (DateTime.Now > orderPoint.EndTime.Value.AddMinutes(-this.RemindBeforeMinutes)
                                && orderPointVM.Reminded == false)
                            {
                                Task.Factory.StartNew(() => this.invokeReminder(orderPointVM.Payload));

                                orderPointVM.Reminded = true;
                            }
                        }

                        // Expiry example: with EndTime 22:00 and AllowanceTime 5, a Refresh at
                        // 22:06 sends the end call if one is configured, sets Pending and clears
                        // both times.
                        if (DateTime.Now > orderPoint.EndTime.Value.AddMinutes(this.AllowanceTime))
                        {
                            if (!string.IsNullOrEmpty(this.InvokeExternalEnd))
                            {
                                Task.Factory.StartNew(() => this.invokeEnd(orderPointVM.Payload));
                            }

                            orderPointVM.Status = OrderPointStatus.Pending;
                            orderPointVM.StartTime = null;
                            orderPointVM.EndTime = null;
                        }
                        else if (this.PayFirst == true) 
                        {
                            // The start call is made only when the table changes into Active, so
                            // repeated refreshes do not repeat it.
                            if(orderPointVM.Status != OrderPointStatus.Active && 
                                !string.IsNullOrEmpty(this.InvokeExternalStart))
                            {
                                Task.Factory.StartNew(() => this.invokeStart(orderPointVM.Payload));
                            }

                            orderPointVM.Status = OrderPointStatus.Active;
                        }
                        else if (!orderPointVM.ItemsOrdered.Any())
                        {
                            // Reached only when PayFirst is off. A table that has items keeps its
                            // current status here.
                            orderPointVM.Status = OrderPointStatus.Open;
                            orderPointVM.StartTime = null;
                            orderPointVM.EndTime = null;
                        }
                    }
                    else
                    {
                        // With no EndTime, ordered items decide the status.
                        if (orderPointVM.ItemsOrdered.Any())
                        {
                            // As above, the start call is made only on the change into Active.
                            if (orderPointVM.Status != OrderPointStatus.Active &&
                                !string.IsNullOrEmpty(this.InvokeExternalStart))
                            {
                                Task.Factory.StartNew(() => this.invokeStart(orderPointVM.Payload));
                            }

                            orderPointVM.Status = OrderPointStatus.Active;
                        }
                        else
                        {
                            orderPointVM.Status = OrderPointStatus.Open;
                            orderPointVM.StartTime = null;
                        }
                    }
                }
                else
                {
                    if (orderPointVM.ItemsOrdered.Any())
                    {
                        orderPointVM.Status = OrderPointStatus.Active;

                        // StartTime is set only once, so elapsed time counts from the first
                        // Refresh that saw items.
                        if (!orderPointVM.StartTime.HasValue)
                        {
                            orderPointVM.StartTime = DateTime.Now;
                        }
                    }
                    else
                    {
                        orderPointVM.StartTime = null;
                        orderPointVM.Status = OrderPointStatus.Open;
                    }
                }
            }
        }

        /// <summary>
        /// Sends a GET to the plain joined text. For example, base "x/", path "start?id=" and
        /// payload "12" give "x/start?id=12". Nothing is sent when the payload is empty.
        /// </summary>
        private void invokeStart(string payload)
        {
            var client = new WebClient();

            if (!string.IsNullOrEmpty(payload))
            {
                client.DownloadString(this.BaseAddress + this.InvokeExternalStart + payload);
            }
        }

        /// <summary>
        /// Same as invokeStart but uses the InvokeExternalEnd path.
        /// </summary>
        private void invokeEnd(string payload)
        {
            var client = new WebClient();

            if (!string.IsNullOrEmpty(payload))
            {
                client.DownloadString(this.BaseAddress + this.InvokeExternalEnd + payload);
            }
        }

        /// <summary>
        /// Same as invokeStart but uses the InvokeReminder path.
        /// </summary>
        private void invokeReminder(string payload)
        {
            var client = new WebClient();

            if (!string.IsNullOrEmpty(payload))
            {
                client.DownloadString(this.BaseAddress + this.InvokeReminder + payload);
            }
        }

        /// <summary>
        /// Runs on the timer thread every 5 s. Any error, such as a locked file, is swallowed, and
        /// the next tick tries again.
        /// </summary>
        public void Save()
        {
            try
            {
                var path = Path.Combine(LocalSettingsManager.CurrentDataFolder, "POSData.temp");
                var content = JsonConvert.SerializeObject(this.OrderPoints);

                if (File.Exists(path))
                {
                    // The file is rewritten only when the serialized state differs from what is on
                    // disk.
                    if (File.ReadAllText(path) != content)
                    {
                        File.Delete(path);
                        File.WriteAllText(path, content);
                    }
                }
                else
                {
                    File.WriteAllText(path, content);
                }

                Console.WriteLine($"{DateTime.Now} now.");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stops the timer the same way Close does.
        /// </summary>
        public void Dispose()
        {
            Console.WriteLine($"{DateTime.Now} disposed.");

            if (this.timer != null)
            {
                this.timer.Stop();
                this.timer.Dispose();
            }
        }

        public void Close()
        {
            if (this.timer != null)
            {
                this.timer.Stop();
                this.timer.Dispose();
            }
        }

        /// <summary>
        /// Sends the end call whatever InvokeExternalEnd holds, then re-evaluates the table. For
        /// example, with KTV on, an Active table with no items becomes Open.
        /// </summary>
        public void CloseOrderPoint(IOrderPoint orderPoint)
        {
            if (orderPoint != null && orderPoint is OrderPointVM)
            {
                var orderPointVM = orderPoint as OrderPointVM;

                Task.Factory.StartNew(() => this.invokeEnd(orderPointVM.Payload));

                // Clearing EndTime first sends Refresh down the no-EndTime branch, so its expiry
                // step cannot send a second end call.
                orderPointVM.EndTime = null;

                this.Refresh(orderPointVM);
            }
        }
    }
}
