/*
 * Backs a support-request form whose send step can attach a JPEG screenshot of the main window.
 * Accept sets IsBusy, captures the image on the calling thread and hands it to a BackgroundWorker.
 * Its DoWork submits From, Contact and Message through GrasslandSupportService, attaching the
 * image only if a drawing flag is on at that moment. The completion handler clears IsBusy and
 * either reports the error or raises RequestClose. drawArea clears the other three drawing flags
 * when the named one is on and publishes whether the drawing canvas should show; restart and undo
 * only publish events.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Grassland.Services;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Grassland
{
    [QuickPropertyChanged]
    public class SupportViewModel : NotificationObject
    {
        [Dependency]
        public ILocalSettingsManager LocalSettingsManager { get; set; }

        [Dependency]
        public GrasslandSupportService SupportService { get; set; }

        [Dependency]
        public IEventAggregator EventManager { get; set; }

        [Dependency]
        public IUnityContainer Container { get; set; }

        private BackgroundWorker worker;

        /// <summary>
        /// Same rule as the error dialog: the assembly version, or the ClickOnce deployment version
        /// when network deployed; it ends up in the mail subject.
        /// </summary>
        public string version
        {
            get
            {
                System.Version appversion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                if (System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed)
                {
                    appversion = System.Deployment.Application.ApplicationDeployment.CurrentDeployment.CurrentVersion;
                }

                return appversion.ToString();
            }
        }

        /// <summary>
        /// From and Contact start from the support contact but are plain settable properties, so
        /// the form can change them before sending.
        /// </summary>
        public SupportViewModel(ISupportContactService supportContactService)
        {
            From = supportContactService.Name + ' ' + supportContactService.UserName;
            Contact = supportContactService.Email;
            IsBusy = false;
            // One worker is created per view model and its two handlers are attached once, so
            // every send reuses the same worker and handlers.
            worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
        }

        /// <summary>
        /// Runs on the UI thread once DoWork ends. It clears the busy flag and, when the message
        /// was sent, asks the view to close.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsBusy = false;
            if (e.Error != null)
            {
                MessageBox.Show("The message could not be sent: " + e.Error.Message);
                return;
            }
            if(RequestClose != null)
            {
                RequestClose();
            }
        }

        /// <summary>
        /// Runs off the UI thread and reads only the fields and properties already set; any
        /// exception it throws surfaces as e.Error in the completion handler.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            string subject = string.Format("GRSLD {0} {1}", LocalSettingsManager.ProductCode, version);
            List<byte[]> attachments = new List<byte[]>();
            // The list is passed empty, not null, when no drawing flag is on, so the screenshot is
            // sent only when the user has been drawing on it.
            if (DrawingFreehand || DrawingRectangle || DrawingEllipse || DrawingText)
            {
                attachments.Add(e.Argument as byte[]);
            }
            SupportService.Submit(From + "\n" + Contact + "\n" + Message, subject, attachments);
        }

        public string From { get; set; }

        public string Contact { get; set; }

        public string Message { get; set; }

        private bool isBusy;

        /// <summary>
        /// The setter raises IsNotBusy too, because that property has no field of its own and
        /// bindings to it would otherwise not refresh.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set { 
                isBusy = value; 
                RaisePropertyChanged(() => IsBusy);
                RaisePropertyChanged(() => IsNotBusy);
            }
        }

        public bool IsNotBusy { get { return !IsBusy; } }

        private DelegateCommand acceptCommand;

        public ICommand AcceptCommand
        {
            get
            {
                return acceptCommand
                    ?? (acceptCommand = new DelegateCommand(Accept, CanAccept));
            }
        }

        /// <summary>
        /// IsBusy goes true before the capture, so IsNotBusy turns false while the send is in
        /// progress.
        /// </summary>
        private void Accept()
        {
            IsBusy = true;
            // The capture happens here rather than in DoWork because WPF elements may only be read
            // on the thread that owns them; 0.8 scales the window down and 60 is the JPEG quality
            // on its 1 to 100 scale.
            byte[] argument = GetJpgImage(Container.Resolve<MainWindow>(), 0.8, 60);
            worker.RunWorkerAsync(argument);
        }

        private DelegateCommand rejectCommand;

        public ICommand RejectCommand
        {
            get
            {
                return rejectCommand
                    ?? (rejectCommand = new DelegateCommand(reject));
            }
        }
        private void reject()
        {
            if (RequestClose != null)
            {
                RequestClose();
            }
        }

        public event Action RequestClose;

        /// <summary>
        /// Renders source into a bitmap at scale times its RenderSize and encodes it as JPEG.
        /// Example: a 1000 by 625 window at 0.8 gives an 800 by 500 bitmap; sizes are truncated by
        /// the int casts, so 1001 by 0.8 gives 800.
        /// </summary>
        public byte[] GetJpgImage(UIElement source, double scale, int quality)
        {
            double actualHeight = source.RenderSize.Height;
            double actualWidth = source.RenderSize.Width;

            double renderHeight = actualHeight * scale;
            double renderWidth = actualWidth * scale;

            // 96 DPI makes one device-independent unit equal one pixel, so the pixel size matches
            // the scaled render size.
            RenderTargetBitmap renderTarget = new RenderTargetBitmap((int)renderWidth, (int)renderHeight, 96, 96, PixelFormats.Pbgra32);
            VisualBrush sourceBrush = new VisualBrush(source);

            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();

            using (drawingContext)
            {
                // The transform is pushed first so both rectangles can be drawn in the element's
                // own unscaled units and still fill the smaller bitmap.
                drawingContext.PushTransform(new ScaleTransform(scale, scale));
                // White is painted under the visual brush so transparent parts of the window come
                // out white, since JPEG stores no alpha channel.
                drawingContext.DrawRectangle(Brushes.White, null, new Rect(new Point(0, 0), new Point(actualWidth, actualHeight)));
                drawingContext.DrawRectangle(sourceBrush, null, new Rect(new Point(0, 0), new Point(actualWidth, actualHeight)));
            }
            // Rendering happens after the using block closes the drawing context, because the
            // visual's content is only committed when it is closed.
            renderTarget.Render(drawingVisual);

            JpegBitmapEncoder jpgEncoder = new JpegBitmapEncoder();
            jpgEncoder.QualityLevel = quality;

            jpgEncoder.Frames.Add(BitmapFrame.Create(renderTarget));

            byte[] jpgBytes;

            using (MemoryStream ms = new MemoryStream())
            {
                jpgEncoder.Save(ms);
                jpgBytes = ms.ToArray();
            }

            return jpgBytes;
        }

        private bool CanAccept()
        {
            return true;
        }

        private DelegateCommand restartDrawCommand;

        public ICommand RestartDrawCommand
        {
            get
            {
                return restartDrawCommand
                    ?? (restartDrawCommand = new DelegateCommand(restartDraw));
            }
        }
        private void restartDraw()
        {
            EventManager.GetEvent<RestartDrawingEvent>().Publish(true);
        }

        private DelegateCommand undoCommand;

        public ICommand UndoCommand
        {
            get
            {
                return undoCommand
                    ?? (undoCommand = new DelegateCommand(undo));
            }
        }
        private void undo()
        {
            EventManager.GetEvent<UndoDrawingCanvasEvent>().Publish(null);
        }
        [RaiseChanged(new string[] { })]
        public bool DrawingFreehand { get; set; }

        [RaiseChanged(new string[] { })]
        public bool DrawingRectangle { get; set; }

        [RaiseChanged(new string[] { })]
        public bool DrawingEllipse { get; set; }

        [RaiseChanged(new string[] { })]
        public bool DrawingText { get; set; }

        private DelegateCommand<string> drawAreaCommand;

        public ICommand DrawAreaCommand
        {
            get
            {
                return drawAreaCommand
                    ?? (drawAreaCommand = new DelegateCommand<string>(drawArea)); ;
            }
        }

        /// <summary>
        /// The flag for the named mode is read after its change has already happened; if that flag
        /// is on, the other three are cleared, so turning one mode on switches any other off.
        /// Example: Rectangle on, then Freehand turned on leaves only Freehand and publishes true
        /// with Freehand; turning Freehand off again leaves none on and publishes false with
        /// Freehand.
        /// </summary>
        private void drawArea(string modeText)
        {
            // Enum.Parse throws on a null or unknown mode name, so the command parameter must be a
            // DrawingMode member name.
            DrawingMode mode = (DrawingMode)Enum.Parse(typeof(DrawingMode), modeText);
            switch (mode)
            {
                case DrawingMode.Freehand:
                    if (DrawingFreehand)
                    {
                        DrawingRectangle = false;
                        DrawingEllipse = false;
                        DrawingText = false;
                    }
                    break;
                case DrawingMode.Rectangle:
                    if (DrawingRectangle)
                    {
                        DrawingFreehand = false;
                        DrawingEllipse = false;
                        DrawingText = false;
                    }
                    break;
                case DrawingMode.Ellipse:
                    if (DrawingEllipse)
                    {
                        DrawingFreehand = false;
                        DrawingRectangle = false;
                        DrawingText = false;
                    }
                    break;
                case DrawingMode.Text:
                    if (DrawingText)
                    {
                        DrawingFreehand = false;
                        DrawingRectangle = false;
                        DrawingEllipse = false;
                    }
                    break;
                default:
                    break;
            }
            // The published flag reflects all four modes, so the canvas stays shown while any mode
            // remains on even if the named one was just turned off.
            if (DrawingFreehand || DrawingRectangle || DrawingEllipse || DrawingText)
            {
                EventManager.GetEvent<ShowErrorDrawingCanvasEvent>().Publish(new Tuple<bool, DrawingMode>(true, mode));
            }
            else
            {
                EventManager.GetEvent<ShowErrorDrawingCanvasEvent>().Publish(new Tuple<bool, DrawingMode>(false, mode));
            }


        }
    }
}
