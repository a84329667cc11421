/*
 * Code-behind for a view that only loads its XAML; it sets no DataContext, so under WPF rules its
 * bindings use whatever DataContext it inherits from its parent element.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.UnityExtensions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for MultiCurrency.xaml
    /// </summary>
    public partial class MultiCurrency : UserControl
    {
        public MultiCurrency()
        {
            InitializeComponent();
        }
    }
}
