/*
 * Holds the state behind the drawing tool: which drawing mode is on, the main window's content
 * size, and the scale and JPEG quality used for captures. Commands bound from the view publish
 * Prism events through EventManager for mode changes, restart and undo, and other parts of the app
 * act on them. The capture commands render the main window's content with getBitmap, then copy it
 * to the clipboard or encode it as JPEG and save it. Width and Height are kept current by the main
 * window's Loaded and SizeChanged handlers and by FetchSize. SetScreenCommand resizes the main
 * window from WWidth and WHeight.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Events;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Grassland.Declarative;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Grassland.Development
{
    [QuickPropertyChanged]
    public class DrawScreenToolVM : NotificationObject, INotifyPropertyChangedAmendment
    {
        /// <summary>
        /// Filled by Unity property injection after construction, so it is still unset inside the
        /// constructor; the command handlers rely on it.
        /// </summary>
        [Dependency]
        public IEventAggregator EventManager { get; set; }
        [Dependency]
        public IUnityContainer Container { get; set; }
        /// <summary>
        /// Uses the constructor's container argument because the injected Container property is not
        /// set yet. Scale 1.0 captures at on-screen size and Quality 100 is the top JPEG quality
        /// level.
        /// </summary>
        public DrawScreenToolVM(IUnityContainer container)
        {
            MainWindow mainWindow = container.Resolve<MainWindow>();
            mainWindow.Loaded+=new RoutedEventHandler(mainWindow_Loaded);
            mainWindow.SizeChanged += new SizeChangedEventHandler(mainWindow_SizeChanged);
            Scale = 1.0;
            Quality = 100;
        }

        /// <summary>
        /// Reports the size of the window's content rather than the window, so the frame and title
        /// bar are left out; it expects a Window sender whose Content is a FrameworkElement.
        /// </summary>
        private void mainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Width = ((sender as Window).Content as FrameworkElement).RenderSize.Width;
            Height = ((sender as Window).Content as FrameworkElement).RenderSize.Height;
        }

        void mainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Width = ((sender as Window).Content as FrameworkElement).RenderSize.Width;
            Height = ((sender as Window).Content as FrameworkElement).RenderSize.Height;
        }

        /// <summary>
        /// Reads the same content size on demand, so the values are right even when the main window
        /// already loaded, and last resized, before these handlers were attached; the tool window
        /// calls this from its Loaded handler.
        /// </summary>
        internal void FetchSize()
        {
            MainWindow mainWindow = Container.Resolve<MainWindow>();
            Width = (mainWindow.Content as FrameworkElement).RenderSize.Width;
            Height = (mainWindow.Content as FrameworkElement).RenderSize.Height;
        }

        /// <summary>
        /// Each Drawing flag is one mode's on/off state; drawArea clears the other flags whenever
        /// the named mode's flag is true.
        /// </summary>
        [RaiseChanged]
        public bool DrawingFreehand { get; set; }

        [RaiseChanged]
        public bool DrawingRectangle { get; set; }

        [RaiseChanged]
        public bool DrawingEllipse { get; set; }

        [RaiseChanged]
        public bool DrawingText { get; set; }

        [RaiseChanged]
        public bool DrawingArrow { get; set; }

        [RaiseChanged]
        public bool DrawingInstruction { get; set; }
        
        private DelegateCommand<string> drawAreaCommand;
        public ICommand DrawAreaCommand
        {
            get
            {
                // Created on first read and cached, so every binding gets the same command
                // instance; the other commands follow the same pattern.
                return drawAreaCommand ?? (drawAreaCommand = new DelegateCommand<string>(drawArea));
            }
        }

        /// <summary>
        /// modeText must match a DrawingMode name exactly, because Enum.Parse here is
        /// case-sensitive, or an exception is thrown. If that mode's flag is true the other five
        /// are cleared; if it is false nothing is cleared. Example: "Arrow" with DrawingArrow and
        /// DrawingText both true clears DrawingText and publishes (true, Arrow); "Arrow" with every
        /// flag false publishes (false, Arrow).
        /// </summary>
        private void drawArea(string modeText)
        {
            DrawingMode mode=(DrawingMode)Enum.Parse(typeof(DrawingMode), modeText);

            switch (mode)
            {
                case DrawingMode.Freehand:
                    if (DrawingFreehand)
                    {
                        DrawingRectangle = false;
                        DrawingEllipse = false;
                        DrawingText = false;
                        DrawingArrow = false;
                        DrawingInstruction = false;
                    }
                    break;
                case DrawingMode.Rectangle:
                    if (DrawingRectangle)
                    {
                        DrawingFreehand = false;
                        DrawingEllipse = false;
                        DrawingText = false;
                        DrawingArrow = false;
                        DrawingInstruction = false;
                    }
                    break;
                case DrawingMode.Ellipse:
                    if (DrawingEllipse)
                    {
                        DrawingFreehand = false;
                        DrawingRectangle = false;
                        DrawingText = false;
                        DrawingArrow = false;
                        DrawingInstruction = false;
                    }
                    break;
                case DrawingMode.Text:
                    if (DrawingText)
                    {
                        DrawingFreehand = false;
                        DrawingRectangle = false;
                        DrawingEllipse = false;
                        DrawingArrow = false;
                        DrawingInstruction = false;
                    }
                    break;
                case DrawingMode.Arrow:
                    if (DrawingArrow)
                    {
                        DrawingText = false;
                        DrawingFreehand = false;
                        DrawingRectangle = false;
                        DrawingEllipse = false;
                        DrawingInstruction = false;
                    }
                    break;
                case DrawingMode.Instruction:
                    if (DrawingInstruction)
                    {
                        DrawingText = false;
                        DrawingFreehand = false;
                        DrawingRectangle = false;
                        DrawingEllipse = false;
                        DrawingArrow = false;
                    }
                    break;
            }
            // The bool tells subscribers whether any mode is still on; the mode is the one just
            // toggled, even when it was turned off.
            if (DrawingFreehand || DrawingRectangle || DrawingEllipse || DrawingText||DrawingArrow||DrawingInstruction)
            {
                EventManager.GetEvent<ShowErrorDrawingCanvasEvent>().Publish(new Tuple<bool, DrawingMode>(true, mode));
            }
            else
            {
                EventManager.GetEvent<ShowErrorDrawingCanvasEvent>().Publish(new Tuple<bool, DrawingMode>(false, mode));
            }
        }
        
        private DelegateCommand restartDrawCommand;
        public ICommand RestartDrawCommand
        {
            get
            {
                return restartDrawCommand ?? (restartDrawCommand = new DelegateCommand(restartDraw));
            }
        }

        private void restartDraw()
        {
            // Publishes a fixed true payload; what gets reset is up to the event's subscribers.
            EventManager.GetEvent<RestartDrawingEvent>().Publish(true);
        }


        private DelegateCommand undoCommand;
        public ICommand UndoCommand
        {
            get
            {
                return undoCommand ?? (undoCommand = new DelegateCommand(undo));
            }
        }

        private void undo()
        {
            // The undo event carries no data, so null is published.
            EventManager.GetEvent<UndoDrawingCanvasEvent>().Publish(null);
        }

        private DelegateCommand setToClipboardCommand;
        public ICommand SetToClipboardCommand
        {
            get
            {
                return  setToClipboardCommand ?? (setToClipboardCommand = new DelegateCommand(setToClipboard));
            }
        }
        private void setToClipboard()
        {
            MainWindow mainWindow =Container.Resolve<MainWindow>();
            RenderTargetBitmap bitmap = getBitmap(mainWindow.Content as FrameworkElement, Scale, Quality);
            // Clipboard.SetImage can throw when the clipboard is busy, so the copy is tried once
            // more; a second failure is swallowed, leaving no image and no error shown.
            try
            {
                Clipboard.SetImage(bitmap);
            }
            catch
            {
                try
                {
                    Clipboard.SetImage(bitmap);
                }
                catch { }
            }
            
        }
        private DelegateCommand saveAsCommand;
        public ICommand SaveAsCommand
        {
            get
            {
                return saveAsCommand ?? (saveAsCommand = new DelegateCommand(saveAs));
            }
        }

        /// <summary>
        /// Suggests a desktop file name that doesn't clash with an existing file, then writes the
        /// JPEG only if the user confirms the dialog.
        /// </summary>
        private void saveAs()
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "jpg files (*.jpg)|*.jpg|All files (*.*)|*.*";
            dlg.FilterIndex = 1;
            dlg.RestoreDirectory = true;

            string desktopDir = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            var fileArray = Directory.GetFiles(desktopDir);
            int count = 0;
            MainWindow mainWindow = Container.Resolve<MainWindow>();
            string fileName=string.Empty;
            // Tries Title-001.jpg, Title-002.jpg and so on until no desktop file has that exact
            // name, using an ordinal, case-sensitive comparison against the list read once above.
            // Example: with Title-001.jpg and Title-002.jpg present, the suggestion is
            // Title-003.jpg; past 999 the number grows to four digits.
            do
            {
                count = ++count;
                fileName = string.Format("{0}-{1:D3}.jpg", mainWindow.Title, count);
            } while (fileArray.Any(x =>
            {
                return Path.GetFileName(x) == fileName;
            }));
            dlg.InitialDirectory = desktopDir;
            dlg.FileName = fileName;
            bool? ret= dlg.ShowDialog();
            // Only an explicit true from the dialog writes the file.
            if (ret.HasValue)
            {
                if (ret.Value)
                {
                    byte[] data = GetJpgImage(mainWindow.Content as FrameworkElement, Scale, Quality);
                    // If the user picks another folder or name, it is not checked again, and
                    // WriteAllBytes replaces any existing file at that path.
                    File.WriteAllBytes(dlg.FileName, data);
                }
            }
        }
        #region Property
        private double width;
        private double height;
        /// <summary>
        /// Width and Height hold the main window's content size and raise change notification on
        /// every assignment, even when the value is unchanged.
        /// </summary>
        public double Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
                this.RaisePropertyChanged(() => Width);
            }
        }
        public double Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
                this.RaisePropertyChanged(() => Height);
            }
        }
        /// <summary>
        /// Scale multiplies the captured pixel size; Quality is the JPEG encoder level, which
        /// accepts 1 to 100. Neither raises change notification.
        /// </summary>
        public double Scale { get; set; }
        public int Quality { get; set; }
        #endregion
        #region Util

        /// <summary>
        /// Renders source at scale into a 96 DPI bitmap whose pixel size is the element's actual
        /// size times scale, truncated: 800.5×600 at scale 1.5 becomes 1200×900. The scale
        /// transform lets both rectangles be drawn in unscaled coordinates. The white rectangle
        /// sits under the VisualBrush, so transparent parts of the element come out white; JPEG has
        /// no alpha channel.
        /// </summary>
        private RenderTargetBitmap getBitmap(FrameworkElement source, double scale, int quality)
        {
            double actualHeight = source.ActualHeight;
            double actualWidth = source.ActualWidth;

            double renderHeight = actualHeight * scale;
            double renderWidth = actualWidth * scale;

            RenderTargetBitmap renderTarget = new RenderTargetBitmap((int)renderWidth, (int)renderHeight, 96, 96, PixelFormats.Pbgra32);
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                context.PushTransform(new ScaleTransform(scale, scale));
                context.DrawRectangle(Brushes.White, null, new Rect(new Point(0, 0), new Point(actualWidth, actualHeight)));
                VisualBrush sourceBrush = new VisualBrush(source);
                context.DrawRectangle(sourceBrush, null, new Rect(new Point(0, 0), new Point(actualWidth, actualHeight)));
            }
            //Paint on single image
            renderTarget.Render(visual);
            return renderTarget;
        }
        /// <summary>
        /// Encodes the getBitmap result as a single-frame JPEG at the given quality and returns the
        /// whole encoded file as bytes.
        /// </summary>
        public byte[] GetJpgImage(FrameworkElement source, double scale, int quality)
        {
            // Convert Image to Jpg
            RenderTargetBitmap bmp = getBitmap(source, scale, quality);
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.QualityLevel = quality;
            encoder.Frames.Add(BitmapFrame.Create(bmp));
            byte[] jpgImage;
            using (MemoryStream outputStream = new MemoryStream())
            {
                encoder.Save(outputStream);
                // ToArray copies the bytes out, so the array stays usable after the stream is
                // disposed.
                jpgImage = outputStream.ToArray();
            }
            return jpgImage;
        }

        /// <summary>
        /// Raises PropertyChanged for the given property name through the Prism base class.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyChanged)
        {
            this.RaisePropertyChanged(propertyChanged);
        }

        /// <summary>
        /// Explicit interface implementation, reachable only through an
        /// INotifyPropertyChangedAmendment reference; it passes prepared event args to NotifyHelper
        /// instead of building them from a name.
        /// </summary>
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            NotifyHelper.RaiseArgEvent(this, args);
        }

        #endregion

        /// <summary>
        /// Requested outer size of the main window, applied only when SetScreenCommand runs. Unlike
        /// Width and Height, a Window's Width and Height include its frame.
        /// </summary>
        [RaiseChanged]
        public int WWidth { get; set; }
        [RaiseChanged]
        public int WHeight { get; set; }

        private DelegateCommand setScreenCommand;
        public ICommand SetScreenCommand
        {
            get
            {
                return setScreenCommand ?? (setScreenCommand = new DelegateCommand(setScreen));
            }
        }

        private void setScreen()
        {
            MainWindow mainWindow = Container.Resolve<MainWindow>();
            mainWindow.Width = WWidth;
            mainWindow.Height = WHeight;
        }
    }
}
