/*
 * Ribbon contextual view for purchase requisition actions. The attribute gives its ribbon label
 * and colour, and the class adds no members of its own beyond ActionV.
 */
using Grassland.Declarative;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Unity;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using Grassland.Infrastructure;
using Grassland.Applications;

namespace GarbeZo.Applications
{
    [RibbonContextual("Pur. Requisition", "CornflowerBlue")]
    public class PurchaseRequisitionActionV : ActionV
    {
    }
}
