using Microsoft.Practices.Prism;
using Microsoft.Practices.Unity;
using Velvolor.Applications;
using Velvolor.Enterprise.Domain;
using Velvolor.Enterprise.Domain.DTO;
using Velvolor.Infrastructure;
using Velvolor.Declarative;

namespace GarbeZo.Applications
{
    /// <summary>
    /// Empty view for stock on request; all list behaviour comes from ListV.
    /// </summary>
    public class StockOnRequestListV : ListV
    {
    }
}
