using System.Windows.Controls;
using Velvolor.Applications;
using Velvolor.Utilities.Common;
using Velvolor.Infrastructure;
using System.Windows;
using GarbeZo.Domain;

namespace GarbeZo.Applications
{
    public class StockOnOrderListV : ListV
    {
        /// <summary>
        /// Needs no setup beyond what ListV provides.
        /// </summary>
        public StockOnOrderListV()
        {
        }
    }
}
