/*
 * List view that adds nothing of its own, so all of its behaviour comes from ListV.
 */
using System.Windows.Controls;
using Grassland.Applications;
using Grassland.Infrastructure;
using System.Windows;

namespace GarbeZo.Applications
{
    public class StockOnOrderListV : ListV
    {
        public StockOnOrderListV()
        {
        }
    }
}
