using Velvolor.Enterprise.Common;
using Velvolor.Enterprise.Domain;
using Velvolor.Foundation;
using Velvolor.Infrastructure;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using Grassland.Dynamics.Controls;
using System.Windows;
using Velvolor.Business;
using Velvolor.Applications;
using GarbeZo.Common;
using Velvolor.Enterprise.RecordMergers;
using Velvolor.Declarative;
using System.Windows.Controls;
using Velvolor.Foundation.ViewModels;
using ObsaLin.Common;
using Velvolor.Enterprise.Common.Domain;
using Velvolor.Domain;

namespace Velvolor.Enterprise.Applications
{
    public partial class ProductCategoryRecordMergeV : UserControl
    {
        /// <summary>
        /// The view model comes in through the constructor, so the view is built by the container
        /// and never by the XAML designer's parameterless path.
        /// </summary>
        public ProductCategoryRecordMergeV(ProductCategoryRecordMergeVM vm)
        {
            InitializeComponent();
            // Set after InitializeComponent so the grid's bindings resolve against this view model
            // once the tree exists.
            DataContext = vm;
        }

    }
}
