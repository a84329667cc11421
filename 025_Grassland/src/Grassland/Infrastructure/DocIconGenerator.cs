/*
 * Builds a small document icon: a file outline in the given color with a short label drawn over
 * it, rendered off screen, encoded as PNG and returned as a BitmapImage.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FontAwesome.WPF;

namespace Grassland.Infrastructure
{
    public class DocIconGenerator
    {
        public static BitmapImage Generate(string color, string docName)
        {
            // 24 by 24 pixels at 96 DPI, so one drawing unit is one pixel; anything drawn outside
            // that square is cut off, which clips long labels.
            RenderTargetBitmap bitmap = new RenderTargetBitmap(24, 24, 96, 96, PixelFormats.Pbgra32);

            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                // The string goes through WPF's ColorConverter, so named colors and hex forms such
                // as #FF0000 both work; this one brush colors both the icon and the label.
                Brush b = new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
                ImageSource awesomeIcon = ImageAwesome.CreateImageSource(FontAwesomeIcon.FileOutline, b);
                dc.DrawImage(awesomeIcon, new Rect(0, 0, 24, 24));

                var ft = new FormattedText(docName,
                    System.Threading.Thread.CurrentThread.CurrentUICulture,
                    FlowDirection.LeftToRight,
                    new Typeface("Arial"),
                    10, b);
                ft.TextAlignment = TextAlignment.Center;
                // With centered alignment the x coordinate marks the text's center, so x = 12
                // centers the label in the 24-pixel width; y = 9 is its top edge.
                dc.DrawText(ft, new Point(12, 9));

            }
            bitmap.Render(visual);

            var bi = new BitmapImage();
            var enc = new PngBitmapEncoder();
            enc.Frames.Add(BitmapFrame.Create(bitmap));
            using (var ms = new MemoryStream())
            {
                enc.Save(ms);
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                bi.BeginInit();
                // OnLoad reads the whole stream during EndInit, which is what allows the
                // MemoryStream to be disposed right after.
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.StreamSource = ms;
                bi.EndInit();
            }
            
            return bi;
        }
    }
}
