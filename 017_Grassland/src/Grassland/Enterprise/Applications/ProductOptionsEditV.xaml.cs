/*
 * Code-behind for a WPF user control whose constructor loads the layout defined in its XAML markup
 * and adds no logic of its own.
 */
using System.Windows.Controls;





using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;



using Grassland.Foundation;

using Grassland.Infrastructure;

using Grassland.Declarative;

using Grassland.Domain;

using Grassland.Business;

using Grassland.Dynamics.Controls;

namespace Grassland.Enterprise.Applications {
    /// <summary>
    /// ProductOptionsEditV.xaml 的交互逻辑
    /// </summary>
    public partial class ProductOptionsEditV : UserControl {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ProductOptionsEditV() {
            // Builds the element tree from the XAML, so any code touching named elements must run
            // after this call.
            InitializeComponent();
        }
    }
}
