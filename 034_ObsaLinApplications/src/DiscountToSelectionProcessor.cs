/*
 * Turns retail discounts into selection options for display, sorted by SortOrder, each with an
 * icon chosen by the discount's target. The constructor builds all icons once into a dictionary
 * keyed by string, and getImage reads them back by key, so the keys it uses must match those added
 * in loadImages. The current thread's culture currency symbol is also captured at construction.
 */
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Threading;
using System.Windows.Media.Imaging;

namespace ObsaLin.Applications
{
    public class DiscountToSelectionProcessor
    {
        Dictionary<String, ImageSource> images = new Dictionary<String, ImageSource>();
        public DiscountToSelectionProcessor()
        {
            loadImages();
            this.currencySymbol = Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencySymbol;
        }

        private String currencySymbol;

        public List<RetailSelectionOptionVM> GetOptions(List<RetailDiscount> retailDiscounts)
        {
            // OrderBy is a stable sort, so discounts with equal SortOrder keep their input order;
            // the discount itself is kept on each option so a chosen option leads back to it.
            return retailDiscounts.OrderBy(x => x.SortOrder).Select(x => new RetailSelectionOptionVM()
            {
                Name = x.ShortName,
                Description = x.Description,
                Image = getImage(x.Target),
                Discount = x
            }).ToList();
        }

        private ImageSource getImage(RetailDiscountTarget target)
        {
            // Whole maps to the orange file icon, Product to cubes and Item to a single cube.
            switch (target)
            {
                case RetailDiscountTarget.Whole: return images["receipt_invoice"];
                case RetailDiscountTarget.Product: return images["bricks"];
                case RetailDiscountTarget.Item: return images["brick"];
            }
            // Any target not matched above falls back to the single cube icon.
            return images["brick"];
        }

        private void loadImages()
        {
            // Dictionary.Add throws on a duplicate key, so this must run only once per instance,
            // which the constructor ensures.
            images.Add("bricks", FontAwesome.WPF.ImageAwesome.CreateImageSource(FontAwesome.WPF.FontAwesomeIcon.Cubes, new System.Windows.Media.BrushConverter().ConvertFrom("CornflowerBlue") as SolidColorBrush));
            images.Add("brick", FontAwesome.WPF.ImageAwesome.CreateImageSource(FontAwesome.WPF.FontAwesomeIcon.Cube, new System.Windows.Media.BrushConverter().ConvertFrom("CornflowerBlue") as SolidColorBrush));
            images.Add("receipt_invoice", FontAwesome.WPF.ImageAwesome.CreateImageSource(FontAwesome.WPF.FontAwesomeIcon.File, new System.Windows.Media.BrushConverter().ConvertFrom("Orange") as SolidColorBrush));
            images.Add("format_percentage", FontAwesome.WPF.ImageAwesome.CreateImageSource(FontAwesome.WPF.FontAwesomeIcon.Usd, new System.Windows.Media.BrushConverter().ConvertFrom("CornflowerBlue") as SolidColorBrush));
        }

        private ImageSource loadImage(String path)
        {
            // The path must be an absolute URI, or the Uri constructor throws.
            var bitmapImage = new BitmapImage(new Uri(path, UriKind.Absolute));
            // Freezing makes the bitmap read-only, so WPF lets it be used from any thread.
            bitmapImage.Freeze();
            return bitmapImage;
        }
    }
}
