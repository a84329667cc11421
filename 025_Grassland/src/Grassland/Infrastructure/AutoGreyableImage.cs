/*
 * An Image that shows its picture in grey while disabled and in colour again when enabled. The
 * static constructor hooks IsEnabled changes for this type. On disable, the callback reloads the
 * current source from its string form, wraps it in a greyscale conversion and masks it with the
 * colour bitmap. On enable, it unwraps that conversion and drops the mask.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Grassland.Infrastructure
{
    public class AutoGreyableImage : Image
    {
        static AutoGreyableImage()
        {
            // The default stays true; the override only attaches the callback, and only for this
            // type and its subclasses.
            IsEnabledProperty.OverrideMetadata(typeof(AutoGreyableImage), new FrameworkPropertyMetadata(true, new PropertyChangedCallback(OnAutoGreyScaleImageIsEnabledPropertyChanged)));
        }

        private static void OnAutoGreyScaleImageIsEnabledPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            AutoGreyableImage AutoGreyableImage_Button = source as AutoGreyableImage;
            bool b = Convert.ToBoolean(args.NewValue);
            if (null != AutoGreyableImage_Button)
            {
                if (null != AutoGreyableImage_Button.Source)
                {
                    if (!b)
                    {
                        // The bitmap is built by reading the source's string form as a URI.
                        BitmapImage bitmap = new BitmapImage(new Uri(AutoGreyableImage_Button.Source.ToString()));
                        AutoGreyableImage_Button.Source = new FormatConvertedBitmap(bitmap, PixelFormats.Gray32Float, null, 0);
                        // Gray32Float has no alpha channel, so the colour bitmap is used as a mask
                        // to keep its transparent areas see-through.
                        AutoGreyableImage_Button.OpacityMask = new ImageBrush(bitmap);
                    }
                    else
                    {
                        // Re-enabling restores the bitmap inside the grey wrapper when one is set
                        // and keeps any other source as it is.
                        FormatConvertedBitmap grey = AutoGreyableImage_Button.Source as FormatConvertedBitmap;
                        if (null != grey)
                        {
                            AutoGreyableImage_Button.Source = grey.Source;
                        }
                        AutoGreyableImage_Button.OpacityMask = null;
                    }
                }
            }
        }
    }
}
