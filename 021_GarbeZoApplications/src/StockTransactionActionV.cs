/*
 * Declares an empty action view for stock transactions, marked as ribbon-contextual with
 * "Transaction" and "Silver".
 */
using Grassland.Declarative;
using Grassland.Applications;
using Grassland.Domain;
using Grassland.Dynamics.Controls;
using Grassland.Infrastructure;
using System.Windows;

namespace GarbeZo.Applications
{
    [RibbonContextual("Transaction", "Silver")]
    public class StockTransactionActionV : ActionV
    {
        public StockTransactionActionV()
            : base()
        {
        }
    }
}
