using System.Windows;
using System.Windows.Controls;
using Grassland.Foundation.Core.Extension;
using Grassland.Domain;
using Grassland.Infrastructure;
using Grassland.Domain.HRM;
using Grassland.Business;
using Grassland.Business.Controls;
using Grassland.Business.Controls.TransactionCost;
using Grassland.Declarative;
using Grassland.Declarative.SearchActions.Filters;
using Grassland.Business.XDock;
using Grassland.Domain.Purchasing;
using Grassland.Dynamics.Controls;
using Grassland.Enterprise.Domain.Finance;
using Grassland.Business.Extensions;
using Grassland.Business.XDock.Purchasing;
using Grassland.Business.XDock.RuleExpressions;
using Grassland.Business.Workflow;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Common.Models;
using Grassland.Dynamics.Controls.Inputs;
using Grassland.Dynamics.Controls.Data;
using Grassland.Business.Common;
using Grassland.Business.XDock.Sales;
using Grassland.Enterprise.Domain.Stock;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// Interaction logic for MultiCurrency.xaml
    /// </summary>
    public partial class MultiCurrency : UserControl
    {
        /// <summary>
        /// A public parameterless constructor is needed so this control can be created from XAML
        /// markup.
        /// </summary>
        public MultiCurrency()
        {
            // Builds the visual tree from MultiCurrency.xaml, which holds only an empty Grid, so
            // the view shows nothing until children are added. Code that reads Content must come
            // after this call, because Content is not set before it.
            InitializeComponent();
        }
    }
}
