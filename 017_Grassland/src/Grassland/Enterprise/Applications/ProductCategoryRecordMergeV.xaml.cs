/*
 * Code-behind for the category record merge view: it takes its view model from the caller and
 * binds the XAML to it through DataContext.
 */
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using Grassland.Dynamics.Controls;
using System.Windows;
using Grassland.Business;
using Grassland.Applications;
using GarbeZo.Common;
using Grassland.Declarative;
using System.Windows.Controls;
using Grassland.Foundation.ViewModels;
using ObsaLin.Common;
using Grassland.Domain;

namespace Grassland.Enterprise.Applications
{
    public partial class ProductCategoryRecordMergeV : UserControl
    {
        public ProductCategoryRecordMergeV(ProductCategoryRecordMergeVM vm)
        {
            InitializeComponent();
            // Set after InitializeComponent so that the XAML bindings resolve against the view
            // model.
            DataContext = vm;
        }

    }
}
