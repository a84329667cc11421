/*
 * Code-behind for a WPF user control; the constructor only loads the XAML-defined layout, and the
 * class holds no state or logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Services;
using Microsoft.Practices.Unity;
using Grassland.Infrastructure;
using Microsoft.Practices.ServiceLocation;
using Grassland.Security;
using Microsoft.Practices.Prism.Regions;

namespace FileOrganizer.Applications
{
    /// <summary>
    /// UserGroupEditV.xaml 的交互逻辑
    /// </summary>
    public partial class UserGroupEditV : UserControl
    {
        public UserGroupEditV()
        {
            // Builds the elements declared in the XAML, so named elements exist only after this
            // call returns.
            InitializeComponent();
        }
    }
}
