using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using Velvolor.Declarative;
using Velvolor.Infrastructure;
using Velvolor.Enterprise.Domain;
using Velvolor.Applications;

namespace GarbeZo.Applications {
    /// <summary>
    /// Plain list view that adds no behaviour to ListV.
    /// </summary>
    public class PurchasedHistoryListV : ListV {
        public PurchasedHistoryListV() {
        }
    }
}
