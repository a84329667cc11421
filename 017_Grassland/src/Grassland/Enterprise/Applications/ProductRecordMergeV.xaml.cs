/*
 * Code-behind for the product merge view that builds the XAML-defined controls and uses the
 * supplied merge view model as their data context.
 */
using Grassland.Business;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using Grassland.Infrastructure;
using Microsoft.Win32;
using GarbeZo.Common;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// Interaction logic for ProductRecordMergeV.xaml
    /// </summary>
    public partial class ProductRecordMergeV : UserControl
    {
        public ProductRecordMergeV(ProductRecordMergeVM vm)
        {
            InitializeComponent();
            // The XAML bindings resolve against this view model, which is passed in rather than
            // created here.
            this.DataContext = vm;
        }
    }
}
