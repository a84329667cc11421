/*
 * Empty list view class deriving from ListV with no members of its own.
 */
using Grassland.Applications;

namespace GarbeZo.Applications
{
    public class StockTransactionListV : ListV
    {
       
    }
}
