/*
 * Acts as the application's main shell window. It restores its size and position from a local
 * settings manager, binds its data context to that manager, and subscribes to event-aggregator
 * events so other modules can drive it: showing toast notifications, opening generated documents,
 * toggling the ribbon, controlling the error drawing canvas, and opening tool or full-screen
 * windows. When hide-on-minimize is enabled, minimizing hides the window behind a tray icon, and
 * clicking the icon restores the last non-minimized state. During construction it also reads a
 * local deployment file, then checks the license and queries an update server on background tasks,
 * with the update result handled back on the UI thread. Closing asks the navigation service for
 * permission first and shuts the application down once the window has closed.
 */
namespace Grassland
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Ink;
    using System.Windows.Media;
    using FontAwesome.WPF;
    using GrasslandInfrastructure.Interaction;
    using Grassland.Applications;
    using Grassland.Foundation;
    using Grassland.Infrastructure;
    using Grassland.Infrastructure.Event;
    using Grassland.Infrastructure.Navigation;
    using Microsoft.Practices.EnterpriseLibrary.Logging;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
    using Microsoft.Practices.Prism.ViewModel;
    using Microsoft.Practices.Unity;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IMainWindowService, INotifyPropertyChanged
    {
        /// <summary>
        /// When the window is resolved through Unity, this property is filled by property injection
        /// after the constructor runs. The constructor therefore uses its own container parameter,
        /// and this property serves later handlers such as showFullScreen, ShowTemplatedDocument
        /// and OnClosing.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// Injected the same way as Container and used by ToggleFocus to publish; the constructor
        /// subscribes through its eventAggregator parameter instead.
        /// </summary>
        [Dependency]
        public IEventAggregator EventService { get; set; }

        /// <summary>
        /// Set from the constructor; MainWindow_Loaded requires the concrete type to be
        /// PortableLicenseManager.
        /// </summary>
        public ILicenseManager LicenseManager { get; set; }

        /// <summary>
        /// Placed at the top-right of the work area by the constructor and fed by ShowNotification.
        /// </summary>
        private readonly GrowlNotifications growlNotifications = new GrowlNotifications();

        // The amount to shift the notifications on the x and y axis.
        private const double topOffset = 20; // Set this to height of default windows header
        /// <summary>
        /// Subtracted from the right edge of the work area, so with a work area at Left 0 and Width
        /// 1920 the notifications start at Left 1540.
        /// </summary>
        private const double leftOffset = 380;
        /// <summary>
        /// Also the window's DataContext; it supplies the title and saved bounds, and
        /// SaveUserSettings writes back to it on close.
        /// </summary>
        private ILocalSettingsManager localSettingsManager;

        /// <summary>
        /// Built once in the constructor; ToggleFocus swaps FocusIcon between this and
        /// collapseIcon.
        /// </summary>
        private ImageSource expandIcon;
        private ImageSource collapseIcon;

        public MainWindow(IEventAggregator eventAggregator
            , ILocalSettingsManager localSettingsManager
            , IUnityContainer container
            , ILicenseManager licenseManager)
        {
            Logger.Write("Start Main Window", "Performance");

            this.localSettingsManager = localSettingsManager;
            this.LicenseManager = licenseManager;

            // Must run before anything touches the named XAML elements (ribbon, MyIcon,
            // errorCanvas, applicationBackground).
            this.InitializeComponent();

            // Adds 20 to the work-area top to clear the title bar height.
            this.growlNotifications.Top = SystemParameters.WorkArea.Top + topOffset;
            this.growlNotifications.Left = SystemParameters.WorkArea.Left + SystemParameters.WorkArea.Width - leftOffset;

            // Bindings without an explicit source resolve against the settings manager rather than
            // the window.
            this.DataContext = localSettingsManager;
            this.Title = localSettingsManager.Title;

            // The application menu gets its own view model from the container, separate from the
            // window's DataContext.
            this.ribbon.ApplicationMenu.DataContext = container.Resolve<NavigationViewModel>();

            // Subscribe Events
            eventAggregator.GetEvent<ShowNotificationEvent>().Subscribe(this.ShowNotification);
            // Each handler below is subscribed with Prism's default options, so it runs on the
            // publisher's thread; these handlers touch UI elements.
            eventAggregator.GetEvent<ShowTemplatedDocumentEvent>().Subscribe(this.ShowTemplatedDocument);
            eventAggregator.GetEvent<CloseApplicationEvent>().Subscribe(this.CloseApplication);
            eventAggregator.GetEvent<ToggleFocusViewEvent>().Subscribe(this.ToggleFocus);
            eventAggregator.GetEvent<RibbonShowMenuEvent>().Subscribe(this.RibbonShow);
            eventAggregator.GetEvent<ShowErrorDrawingCanvasEvent>().Subscribe(this.DrawingCanvasShow);
            eventAggregator.GetEvent<RestartDrawingEvent>().Subscribe(this.restartDrawing);
            eventAggregator.GetEvent<UndoDrawingCanvasEvent>().Subscribe(this.undoDrawing);
            eventAggregator.GetEvent<ShowFullScreenEvent>().Subscribe(this.showFullScreen);
            eventAggregator.GetEvent<ShowWindowEvent>().Subscribe(this.showWindow);

            // Runs after InitializeComponent, so the restored bounds and state override whatever
            // the XAML sets.
            this.LoadUserSettings();
            // Later resolutions of MainWindow from this container return this same instance.
            container.RegisterInstance(this); // register instance of mainwindow

            // The setting is read only once, here; changing it later does not attach or detach the
            // tray behaviour.
            if (localSettingsManager.IsHideWhenMinimized)
            {
                // MainWindow_Closing is attached only in this branch, and it runs after OnClosing
                // has decided whether the close is cancelled.
                this.StateChanged += this.MainWindow_StateChanged;
                this.Closing += this.MainWindow_Closing;

                // Attach Myicon events
                this.MyIcon.TrayLeftMouseDown += this.MyIcon_TrayLeftMouseDown;
            }

            this.Loaded += this.MainWindow_Loaded;

            // Both icons use the same brush, so only the glyph changes when focus is toggled.
            this.expandIcon = ImageAwesome.CreateImageSource(FontAwesomeIcon.Expand, (SolidColorBrush)new BrushConverter().ConvertFrom("#FFC9CEDC"));
            this.collapseIcon = ImageAwesome.CreateImageSource(FontAwesomeIcon.Compress, (SolidColorBrush)new BrushConverter().ConvertFrom("#FFC9CEDC"));

            // Starts with the expand glyph; ToggleFocus switches to collapseIcon once the ribbon
            // is minimized.
            this.FocusIcon = this.expandIcon;

            // Upgrade Checker
            this.Update();

            Logger.Write("Finished Construct Main Window", "Performance");
        }

        /// <summary>
        /// Checks the concrete license manager type once the window has loaded; any other
        /// implementation raises an ApplicationException from the Loaded event.
        /// </summary>
        void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Logger.Write("Loaded Main Window", "Performance");

            if (!(this.LicenseManager is PortableLicenseManager))
            {
                throw new ApplicationException("Invalid License Manager");
            }
        }

        void ApplicationMenu_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Shows the hidden window and reapplies the last non-minimized state recorded by
        /// MainWindow_StateChanged. If that handler never recorded one, the field's default,
        /// Normal, is used.
        /// </summary>
        void MyIcon_TrayLeftMouseDown(object sender, RoutedEventArgs e)
        {
            this.Show();
            this.WindowState = this.m_storedWindowState;
        }

        /// <summary>
        /// Because base.OnClosing raises this event, e.Cancel already reflects the navigation
        /// service's answer. On a cancelled close the tray icon is kept so the window stays
        /// reachable.
        /// </summary>
        void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            if (e.Cancel)
            {
                return;
            }

            try
            {
                this.MyIcon.Dispose();
                // Setting the field to null makes MainWindow_StateChanged skip the balloon tip
                // from then on.
                this.MyIcon = null;
            }
            catch
            {
            }
        }

        void MainWindow_StateChanged(object sender, EventArgs e)
        {
            // Minimizing hides the window entirely, leaving only the tray icon. Every other state
            // is remembered so that a tray click can restore it.
            if (this.WindowState == WindowState.Minimized)
            {
                this.Hide();
                if (this.MyIcon != null)
                {
                    this.MyIcon.ShowBalloonTip(this.BalloonTipTitle, this.BalloonTipContent, Hardcodet.Wpf.TaskbarNotification.BalloonIcon.Info);
                }
            }
            else
            {
                this.m_storedWindowState = this.WindowState;
            }
        }

        /// <summary>
        /// Hosts an arbitrary view in an owned tool window. The view is cast to FrameworkElement
        /// for its DataContext, and the title binds to a Name property on that context.
        /// </summary>
        private void showWindow(object view)
        {
            var window = new Window();
            window.Owner = this;
            window.Content = view;
            window.Icon = Icon;
            window.WindowStyle = WindowStyle.ToolWindow;
            window.DataContext = (view as FrameworkElement).DataContext;
            window.SetBinding(Window.TitleProperty, new System.Windows.Data.Binding("Name"));
            window.Show();
        }

        /// <summary>
        /// Item1 is the content, either an instance or a Type to resolve; Item2 is a zero-based
        /// monitor index. A negative or out-of-range index leaves the default placement.
        /// </summary>
        private void showFullScreen(Tuple<object, int> parameter)
        {
            var fw = new FullScreenW();

            // Maximizing happens on Loaded, after the bounds below are applied, so the window
            // maximizes on the chosen monitor.
            fw.Loaded += (sender, e) =>
                {
                    fw.WindowState = WindowState.Maximized;
                };

            // Define what screen to open up.
            if (parameter.Item2 >= 0)
            {
                // The index must be below the monitor count. With 2 monitors, index 1 passes (2 >=
                // 2) and uses AllScreens[1], while index 2 fails (2 >= 3) and keeps the default
                // placement.
                if (System.Windows.Forms.SystemInformation.MonitorCount >= (parameter.Item2 + 1))
                {
                    // Load up the screen
                    var screen = System.Windows.Forms.Screen.AllScreens[parameter.Item2];

                    System.Drawing.Rectangle area = screen.WorkingArea;
                    fw.WindowStartupLocation = WindowStartupLocation.Manual;
                    fw.Left = area.Left;
                    fw.Top = area.Top;
                    fw.Width = area.Width;
                    fw.Height = area.Height;
                }
            }

            if (parameter.Item1 != null)
            {
                // if window, just display.
                object unity_registered_window = parameter.Item1;

                // Resolve it if this is a type.
                if (parameter.Item1 is Type)
                {
                    // A Type is resolved through the container so its dependencies are injected;
                    // any other object is used as content as-is.
                    unity_registered_window = Container.Resolve(parameter.Item1 as Type);
                }

                fw.Content = unity_registered_window as object;
            }

            // Display fw
            fw.ResizeMode = ResizeMode.NoResize;
            // Owning the window keeps it above the main window and closes it together with the
            // main window.
            fw.Owner = this;
            fw.Show();
        }

        /// <summary>
        /// Text is built in stages by Update: deployment code and client first, then a developer
        /// note from the license task, and finally " Latest" from the update continuation.
        /// </summary>
        private string version;
        public string Version
        {
            get
            {
                return this.version;
            }

            set
            {
                this.version = value;
                this.OnPropertyChanged("Version");
            }
        }

        /// <summary>
        /// Set only from the license task in Update, so change notification is raised on a
        /// thread-pool thread.
        /// </summary>
        private bool licenseTrial;
        public bool LicenseTrial
        {
            get
            {
                return licenseTrial;
            }
            set
            {
                licenseTrial = value;
                this.OnPropertyChanged("LicenseTrial");
            }
        }

        /// <summary>
        /// Set to true when the license check fails; nothing in this class sets it back to false.
        /// </summary>
        private bool licenseFailed;
        public bool LicenseFailed
        {
            get
            {
                return licenseFailed;
            }
            set
            {
                licenseFailed = value;
                this.OnPropertyChanged("LicenseFailed");
            }
        }

        /// <summary>
        /// Used as the balloon tip title when the window is minimized to the tray.
        /// </summary>
        private string balloonTipTitle = "Grassland System";
        public string BalloonTipTitle
        {
            get
            {
                return balloonTipTitle;
            }
            set
            {
                balloonTipTitle = value;
                this.OnPropertyChanged("BalloonTipTitle");
            }
        }

        private string balloonTipContent = "Grassland has been minimised. Click the tray icon to show.";
        private string licenseMessage;

        public string BalloonTipContent
        {
            get
            {
                return balloonTipContent;
            }
            set
            {
                balloonTipContent = value;
                this.OnPropertyChanged("BalloonTipContent");
            }
        }

        /// <summary>
        /// Exposes the named background control declared in the XAML.
        /// </summary>
        public System.Windows.Controls.UserControl ApplicationBackground
        {
            get
            {
                return this.applicationBackground;
            }
        }

        private bool showSocialMenu = true;
        public bool ShowSocialMenu
        {
            get
            {
                return showSocialMenu;
            }
            set
            {
                this.showSocialMenu = value;
                this.OnPropertyChanged("ShowSocialMenu");
            }
        }

        private string facebookLink = "Grassland Business";
        public string FacebookLink
        {
            get
            {
                return facebookLink;
            }
            set
            {
                this.facebookLink = value;
                this.OnPropertyChanged("FacebookLink");
            }
        }

        /// <summary>
        /// When null or empty at click time, navigateFacebook assigns a default address to it
        /// before navigating.
        /// </summary>
        public string FacebookNavigateLink { get; set; }

        private Grassland.Infrastructure.DelegateCommand navigateFacebookCommand = null;
        public System.Windows.Input.ICommand NavigateFacebookCommand
        {
            get
            {
                // Created lazily on first access and reused afterwards.
                return this.navigateFacebookCommand ?? (this.navigateFacebookCommand = new Grassland.Infrastructure.DelegateCommand(this.navigateFacebook));
            }
        }

        private void navigateFacebook()
        {
            if (string.IsNullOrEmpty(this.FacebookNavigateLink))
            {
                this.FacebookNavigateLink = "https://www.facebook.com/exampleproduct";
            }

            // Passing the address to Process.Start hands it to the shell's default handler.
            System.Diagnostics.Process.Start(this.FacebookNavigateLink);
        }

        /// <summary>
        /// All of this work happens only when the file deliver.dxl exists in the current working
        /// directory. Without the file, Version stays empty and neither the license check nor the
        /// update query runs. Any exception raised while reading the file or starting the tasks is
        /// caught and ignored.
        /// </summary>
        public void Update()
        {
            try
            {
                GrasslandUpdate.Business.DXLDomain.DXL data = null;
                // Default update server, replaced when the deployment file supplies a
                // ServerAddress.
                var web_server = "http://updates.example";
                // Reset first so repeated calls do not keep appending to the previous text.
                Version = string.Empty;

                if (System.IO.File.Exists("deliver.dxl"))
                {
                    var serializer = new System.Xml.Serialization.XmlSerializer(typeof(GrasslandUpdate.Business.DXLDomain.DXL));
                    using (var sr = new System.IO.StreamReader("deliver.dxl"))
                    {
                        data = (GrasslandUpdate.Business.DXLDomain.DXL)serializer.Deserialize(sr);
                        // Each present value is followed by a space; for example, deployment code
                        // D1 and client C give "D1 C ".
                        if (!string.IsNullOrEmpty(data.DeploymentCode))
                        {
                            Version += data.DeploymentCode + " ";
                        }

                        if (!string.IsNullOrEmpty(data.Client))
                        {
                            Version += data.Client + " ";
                        }

                        if (!string.IsNullOrEmpty(data.ServerAddress))
                        {
                            web_server = "http://" + data.ServerAddress;
                        }
                    }

                    // Runs on the thread pool. Its property setters therefore raise
                    // PropertyChanged off the UI thread, and its appends to Version can interleave
                    // with the update continuation.
                    Task.Factory.StartNew(() =>
                        {
                            var licResult = this.LicenseManager.CheckLicense(false);

                            this.LicenseMessage = licResult.Message;

                            if (licResult.Success)
                            {
                                // Any non-empty "Developer" feature value marks the build as
                                // development-only in the version text.
                                if (!string.IsNullOrEmpty(this.LicenseManager.GetFeatures("Developer")))
                                {
                                    this.Version += "\nFor Development and Testing Only\n";
                                }

                                // Trial Check
                                if (licResult.Trial)
                                {
                                    this.LicenseTrial = licResult.Trial;
                                }
                            }
                            else
                            {
                                this.LicenseFailed = true;
                            }
                        });

                    // Adds only the non-empty deployment and company values as query parameters.
                    // The server is contacted only when DeploymentCode is present; otherwise the
                    // task returns an empty string and the continuation appends " Latest".
                    Task.Factory.StartNew(
                        () =>
                        {
                            var shell = new System.Net.WebClient();
                            if (!string.IsNullOrEmpty(data.Version))
                            {
                                shell.QueryString.Add("version", data.Version);
                            }

                            if (!string.IsNullOrEmpty(data.ProductCode))
                            {
                                shell.QueryString.Add("productCode", data.ProductCode);
                            }

                            if (!string.IsNullOrEmpty(data.Client))
                            {
                                shell.QueryString.Add("client", data.Client);
                            }

                            if (!string.IsNullOrEmpty(data.DeploymentCode))
                            {
                                shell.QueryString.Add("deploymentCode", data.DeploymentCode);
                            }

                            if (!string.IsNullOrEmpty(localSettingsManager.CompanyName))
                            {
                                shell.QueryString.Add("companyName", localSettingsManager.CompanyName);
                            }

                            var s = string.Empty;

                            if (!string.IsNullOrEmpty(data.DeploymentCode))
                            {
                                s = shell.DownloadString(web_server + "/api/update/checkUpdate");
                            }

                            return s;
                        }).ContinueWith((taskResult) =>
                            {
                                // Runs on the synchronization context captured when Update is
                                // called (the UI thread, when called from the constructor). Any
                                // response containing "Update" launches the updater from the
                                // current directory, passing the quoted directory, the process
                                // name and the app domain's friendly name as arguments.
                                if (taskResult.Result.Contains("Update"))
                                {
                                    System.Diagnostics.Process.Start(new ProcessStartInfo()
                                    {
                                        FileName = Directory.GetCurrentDirectory() + "\\" + "GrasslandUpdater.exe",
                                        Arguments = '\"' + Directory.GetCurrentDirectory() + '\"' + " " + Process.GetCurrentProcess().ProcessName + " " + AppDomain.CurrentDomain.FriendlyName
                                    });
                                }
                                else
                                {
                                    this.Version += " Latest";
                                }
                            },
                            TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
            catch
            {
            }
        }

        public void CancelUpdate()
        {
        }

        /// <summary>
        /// Removes every text box and then clears all ink strokes. ToList takes a snapshot first,
        /// so removing children does not disturb the enumeration.
        /// </summary>
        void restartDrawing(bool obj)
        {
            if (this.errorCanvas.Children.OfType<System.Windows.Controls.TextBox>().Any())
            {
                this.errorCanvas.Children.OfType<System.Windows.Controls.TextBox>().ToList().ForEach(x => this.errorCanvas.Children.Remove(x));
            }

            this.errorCanvas.Strokes.Clear();
        }

        /// <summary>
        /// Undoes one item at a time. Text boxes are removed first, earliest added first, and
        /// strokes are removed only once no text box remains, newest stroke first, regardless of
        /// the order in which they were drawn.
        /// </summary>
        void undoDrawing(string obj)
        {
            if (this.errorCanvas.Children.OfType<System.Windows.Controls.TextBox>().Any())
            {
                this.errorCanvas.Children.Remove(this.errorCanvas.Children.OfType<System.Windows.Controls.TextBox>().First());
            }
            else if (this.errorCanvas.Strokes.Any())
            {
                this.errorCanvas.Strokes.Remove(this.errorCanvas.Strokes.Last());
            }
        }

        /// <summary>
        /// Hidden keeps the canvas's layout space, unlike Collapsed. The drawing mode is applied
        /// whether the canvas is shown or hidden.
        /// </summary>
        void DrawingCanvasShow(Tuple<bool, DrawingMode> canvasDraw)
        {
            if (canvasDraw.Item1)
            {
                this.errorCanvas.Visibility = Visibility.Visible;
            }
            else
            {
                this.errorCanvas.Visibility = Visibility.Hidden;
            }

            this.errorCanvas.SetDrawingMode(canvasDraw.Item2);
        }

        /// <summary>
        /// Flips the ribbon and tells the outlook bar to match: the published value is true when
        /// the ribbon is expanded. The icon shows collapse while the ribbon is minimized.
        /// </summary>
        void ToggleFocus(object obj)
        {
            ribbon.IsMinimized = !ribbon.IsMinimized;

            EventService.GetEvent<Grassland.Infrastructure.Event.OutlookBarShowEvent>().Publish(!ribbon.IsMinimized);

            if (ribbon.IsMinimized)
            {
                this.FocusIcon = this.collapseIcon;
            }
            else
            {
                this.FocusIcon = this.expandIcon;
            }
        }

        /// <summary>
        /// Sets the ribbon directly; unlike ToggleFocus, it neither publishes the outlook-bar event
        /// nor updates FocusIcon.
        /// </summary>
        private void RibbonShow(bool show)
        {
            ribbon.IsMinimized = !show;
        }

        /// <summary>
        /// Goes through OnClosing, so the navigation service can still veto the close.
        /// </summary>
        void CloseApplication(object obj)
        {
            this.Close();
        }

        /// <summary>
        /// Chooses a viewer by template type: reporting templates open in a document viewer window,
        /// Docx templates are filled from the data pairs, and anything else is opened from the
        /// template stream as a file. Pairs are converted with ToDictionary, so a duplicate key
        /// throws an ArgumentException. A null or empty path from Run means nothing was produced.
        /// Otherwise the file's bytes are stored on the view data and the file is opened with its
        /// default application.
        /// </summary>
        void ShowTemplatedDocument(Tuple<DocumentGenerationData, DocumentViewData> e)
        {
            if (e.Item1.Type == TemplateType.MSReporting)
            {
                var doc = Container.Resolve<GrasslandDocumentViewer>();
                doc.GenerateReportingDocument(e.Item1, e.Item2);
                doc.Show();
            }
            else if (e.Item1.Type == TemplateType.Docx)
            {
                var doc = Container.Resolve<TemplatedDocumentViewer>();
                var path = doc.Run(e.Item1.TemplateStream
                    , e.Item1.Data.ToDictionary(x => x.Item1, y => y.Item2)
                    , e.Item2.DocumentName);

                if (!string.IsNullOrEmpty(path))
                {
                    e.Item2.Data.File = System.IO.File.ReadAllBytes(path);

                    Process.Start(path);
                }
            }
            else
            {
                var doc = Container.Resolve<DocumentFileViewer>();
                var path = doc.Run(e.Item1.TemplateStream, e.Item2.DocumentName);

                if (!string.IsNullOrEmpty(path))
                {
                    e.Item2.Data.File = System.IO.File.ReadAllBytes(path);

                    Process.Start(path);
                }
            }
        }

        /// <summary>
        /// Only toast notifications are displayed; any other Notification subtype is ignored.
        /// </summary>
        void ShowNotification(Notification e)
        {
            if (e is Grassland.Infrastructure.Interaction.ToastNotification)
            {
                growlNotifications.AddNotification(e as Grassland.Infrastructure.Interaction.ToastNotification);
            }
        }

        /// <summary>
        /// Settings are saved only when the navigation service allows the application to close;
        /// otherwise the close is cancelled. base.OnClosing then raises Closing, so
        /// MainWindow_Closing sees the final Cancel value.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            var navigationService = Container.Resolve<GrasslandNavigationService>();
            if (navigationService.CloseApplication())
            {
                this.SaveUserSettings();
            }
            else
            {
                e.Cancel = true;
            }

            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // Ends the whole application once the main window has closed, whatever the
            // application's shutdown mode.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Loads the User's Settings from the Grassland Settings
        /// user.config file. This will fetch the last position
        /// bounds of the window and set the window to that last
        /// position.
        /// </summary>
        private void LoadUserSettings()
        {
            // Window Settings
            this.Left = localSettingsManager.WinLeft;
            this.Top = localSettingsManager.WinTop;
            this.Height = localSettingsManager.WinHeight;
            this.Width = localSettingsManager.WinWidth;
            // The stored integer must match the WindowState values: 0 is Normal, 1 Minimized and 2
            // Maximized.
            this.WindowState = (WindowState)localSettingsManager.WinState;
        }

        /// <summary>
        /// Save the User's Settings from the Grassland Settings
        /// user.config file. This will save the last position
        /// bounds of the window and set the window to that last
        /// position for the next opening of this window.
        /// </summary>
        private void SaveUserSettings()
        {
            // Window Settings
            localSettingsManager.WinLeft = this.Left;
            localSettingsManager.WinTop = this.Top;
            localSettingsManager.WinHeight = this.Height;
            localSettingsManager.WinWidth = this.Width;
            // Stored as an integer and cast back to WindowState by LoadUserSettings.
            localSettingsManager.WinState = (int)this.WindowState;
            localSettingsManager.Save();
        }

        private ImageSource focusIcon;
        /// <summary>
        /// The last state other than Minimized, written by MainWindow_StateChanged and read when
        /// restoring from the tray.
        /// </summary>
        private System.Windows.WindowState m_storedWindowState;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event on the calling thread, which for the license properties is a background
        /// thread.
        /// </summary>
        public void OnPropertyChanged(System.String propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public ImageSource FocusIcon
        {
            get
            {
                return this.focusIcon;
            }
            set
            {
                this.focusIcon = value;
                this.OnPropertyChanged("FocusIcon");
            }
        }

        /// <summary>
        /// Reads and writes the tray icon's image directly; setting it raises no change
        /// notification.
        /// </summary>
        public ImageSource TaskBarIcon
        {
            get
            {
                return this.MyIcon.IconSource; // Get TaskBarImage
            }
            set
            {
                this.MyIcon.IconSource = value;
            }
        }

        /// <summary>
        /// Holds the message returned by the license check in Update.
        /// </summary>
        public string LicenseMessage
        {
            get
            {
                return licenseMessage;
            }
            set
            { 
                this.licenseMessage = value;
                this.OnPropertyChanged("LicenseMessage");
            }
        }
    }
}
