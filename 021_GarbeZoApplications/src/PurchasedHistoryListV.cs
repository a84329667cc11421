/*
 * A ListV subclass with an empty constructor; columns and data come from the view model it is
 * paired with.
 */
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using Grassland.Declarative;
using Grassland.Infrastructure;
using Grassland.Enterprise.Domain;
using Grassland.Applications;

namespace GarbeZo.Applications {
    public class PurchasedHistoryListV : ListV {
        public PurchasedHistoryListV() {
        }
    }
}
