/*
 * Code-behind for the asynchronous MIN list view: builds its XAML components, then binds the
 * injected view model as data context.
 */
using Grassland.Applications;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// MINsAsyncV.xaml 的交互逻辑
    /// </summary>
    public partial class MINsAsyncV : AsyncCollectionVBase
    {
        public MINsAsyncV(MINsAsyncVM vm)
        {
            InitializeComponent();

            this.DataContext = vm;
        }
    }
}
