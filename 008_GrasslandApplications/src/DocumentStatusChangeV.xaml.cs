/*
 * Picks its view model at navigation time. The "type" parameter names an entity type, and a
 * DocumentStatusChangeVM closed over that type is resolved from the injected Unity container and
 * set as DataContext.
 */
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Applications
{
    /// <summary>
    /// Interaction logic for DocumentStatusChangeV.xaml
    /// </summary>
    public partial class DocumentStatusChangeV : UserControl, INavigationAware
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        public DocumentStatusChangeV()
        {
            InitializeComponent();
        }

        #region INavigationBase

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning false makes Prism create a new view for each navigation, so each view
            // resolves its own view model.
            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext != null && navigationContext.Parameters["type"]!=null)
            {
                var typeString = navigationContext.Parameters["type"].ToString();
                // Needs an assembly-qualified name for types outside the calling assembly and
                // mscorlib. An unresolved name gives null, and MakeGenericType then throws.
                var type = Type.GetType(typeString);
                var vmType = typeof(DocumentStatusChangeVM<>).MakeGenericType(type);

                this.DataContext=Container.Resolve(vmType);
            }
        }
        #endregion
    }
}
