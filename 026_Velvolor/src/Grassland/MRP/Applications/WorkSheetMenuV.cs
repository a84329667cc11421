/*
 * Declares an empty menu item view that the SideBar attribute ties to the WorkSheet domain type,
 * taking all behaviour from MenuItemV.
 */
using Grassland.Applications;
using System.Windows;
using System.Windows.Controls;
using Grassland.Infrastructure;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Prism;
using Grassland.MRP.Common;
using Grassland.Declarative;

namespace Grassland.MRP.Applications
{
    [SideBar(Domain = typeof(Grassland.Enterprise.Domain.WorkSheet))]
    public class WorkSheetMenuV : Grassland.Applications.MenuItemV
    {
        public WorkSheetMenuV()
        {
        }
    }
}
