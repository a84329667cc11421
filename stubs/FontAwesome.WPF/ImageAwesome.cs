// Stand-in for FontAwesome.WPF's ImageAwesome: an Image showing an icon drawn in a brush. Without the
// icon font, the icon is drawn as its name's capital letters (e.g. "LA" for LongArrowLeft).
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.fontawesome.io/icons/", "FontAwesome.WPF")]

namespace FontAwesome.WPF
{
    public class ImageAwesome : Image
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            "Icon", typeof(FontAwesomeIcon), typeof(ImageAwesome),
            new PropertyMetadata(FontAwesomeIcon.None, (d, e) => ((ImageAwesome)d).Redraw()));

        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register(
            "Foreground", typeof(Brush), typeof(ImageAwesome),
            new PropertyMetadata(Brushes.Black, (d, e) => ((ImageAwesome)d).Redraw()));

        public FontAwesomeIcon Icon
        {
            get { return (FontAwesomeIcon)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        private void Redraw()
        {
            Source = CreateImageSource(Icon, Foreground);
        }

        /// <summary>Draws the icon in the brush as a vector image of the given em size.</summary>
        public static ImageSource CreateImageSource(FontAwesomeIcon icon, Brush foregroundBrush, double emSize = 100)
        {
            var name = icon == FontAwesomeIcon.None ? string.Empty : icon.ToString();
            var letters = new string(name.Where(char.IsUpper).Take(2).ToArray());
            var text = new FormattedText(letters, CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                new Typeface("Segoe UI"), emSize, foregroundBrush, 1.0);
            var drawing = new GeometryDrawing(foregroundBrush, null, text.BuildGeometry(new Point(0, 0)));
            var image = new DrawingImage(drawing);
            if (image.CanFreeze) image.Freeze();
            return image;
        }
    }
}
