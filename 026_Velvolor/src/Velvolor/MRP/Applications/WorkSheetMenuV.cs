using Velvolor.Applications;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Velvolor.Infrastructure;
using Velvolor.Enterprise.Domain;
using Velvolor.Foundation;
using Microsoft.Practices.Prism;
using Velvolor.Common;
using Velvolor.Enterprise.Utilities;
using Velvolor.MRP.Common;

namespace Velvolor.MRP.Applications
{
    /// <summary>
    /// Places this menu item in the sidebar for the WorkSheet domain.
    /// </summary>
    [SideBar(Domain = typeof(Velvolor.Enterprise.Domain.WorkSheet))]
    public class WorkSheetMenuV : Velvolor.Applications.MenuItemV
    {
        public WorkSheetMenuV()
        {
        }
    }
}
