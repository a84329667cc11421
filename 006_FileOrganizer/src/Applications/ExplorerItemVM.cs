/*
 * Converts shell icons to WPF images and defines the row model that ExplorerVM builds for each
 * file and folder in a listing. ToImageSource copies an icon into a GDI bitmap, wraps it as a WPF
 * ImageSource and then frees the GDI handle; any failure yields null instead of an exception. An
 * item either wraps a folder through Directory, whose contents are loaded on demand, or a file
 * through Path. IsFile is always the inverse of IsFolder.
 */
using System;
using FileOrganizer.WebModels;
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Declarative;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FileOrganizer.Domains.DTO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.ComponentModel;

namespace FileOrganizer.Applications
{
    internal static class IconUtilities
    {
        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);

        public static ImageSource ToImageSource(this System.Drawing.Icon icon)
        {
            try
            {
                var bitmap = icon.ToBitmap();
                // GetHbitmap creates an unmanaged GDI handle that the garbage collector does not
                // release, hence the DeleteObject call below.
                IntPtr hBitmap = bitmap.GetHbitmap();

                ImageSource wpfBitmap = Imaging.CreateBitmapSourceFromHBitmap(
                    hBitmap,
                    IntPtr.Zero,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());

                // If the handle cannot be deleted, the exception is caught just below, so the
                // caller gets null rather than the image already built.
                if (!DeleteObject(hBitmap))
                {
                    throw new Win32Exception();
                }

                return wpfBitmap;
            } catch
            {
                return null;
            }
        }
    }

    public class ExplorerItemVM : NotificationObject
    {
        /// <summary>
        /// ExplorerVM reads this identifier when it lists items in its delete confirmation and
        /// success messages.
        /// </summary>
        [ItemIdentifier]
        public String Name { get; set; }

        public String Path { get; set; }

        public Boolean IsFolder { get; set; }

        public ImageSource Icon { get; set; }

        public FileTypeVM FileType { get; set; }

        public long FileSize { get; set; }

        public DateTime LastUpdate { get; set; }

        public Boolean IsFile
        {
            get
            {
                return !this.IsFolder;
            }
        }

        /// <summary>
        /// Set only for folder items; it carries the file and folder lists that loadItems fills
        /// once and then reuses.
        /// </summary>
        public NorrilorDirectory Directory { get; set; }
    }
}
