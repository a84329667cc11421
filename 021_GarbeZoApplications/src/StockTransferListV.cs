using Velvolor.Applications;
using Velvolor.Declarative;
using Velvolor.Enterprise.Domain;
using Velvolor.Infrastructure;
using System.Windows.Controls;

namespace GarbeZo.Applications
{
    /// <summary>
    /// Adds nothing; all layout and behaviour come from ListV.
    /// </summary>
    public class StockTransferListV : ListV
    {
        public StockTransferListV()
        {
        }
    }
}
