using Velvolor.Applications;
using Velvolor.Controls;
using Velvolor.Domain;
using Velvolor.Enterprise.Domain;
using Velvolor.Infrastructure;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Velvolor.Declarative;

namespace Velvolor.MRP.Applications
{
    /// <summary>
    /// Ties this ribbon action view to the WorkOrder domain type.
    /// </summary>
    [RibbonContextual(Domain = typeof(Velvolor.Enterprise.Domain.WorkOrder))]
    public class WorkOrderActionV : Velvolor.Applications.ActionV
    {
        public WorkOrderActionV()
        {
        }
    }
}
