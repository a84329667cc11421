/*
 * Code-behind for the issue note list: builds its XAML components, then binds the injected
 * collection view model as data context.
 */
using Grassland.Enterprise.Domain;
using Grassland.Applications;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// IMINsV.xaml 的交互逻辑
    /// </summary>
    public partial class IMINsV : CollectionVBase
    {
        public IMINsV(IMINsVM vm)
        {
            InitializeComponent();

            this.DataContext = vm;
        }
    }
}
