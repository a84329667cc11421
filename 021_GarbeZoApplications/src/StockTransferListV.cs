/*
 * Empty list view; its constructor adds nothing, so all layout and behaviour come from ListV.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using System.Windows.Controls;

namespace GarbeZo.Applications
{
    public class StockTransferListV : ListV
    {
        public StockTransferListV()
        {
        }
    }
}
