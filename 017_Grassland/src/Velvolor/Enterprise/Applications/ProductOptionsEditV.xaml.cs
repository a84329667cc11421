using System.Windows.Controls;





using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;



using Velvolor.Foundation;
using Velvolor.Foundation.Grid;
using Velvolor.Foundation.Editors.Grid;

using Velvolor.Infrastructure;
using Velvolor.Infrastructure.Models;

using Velvolor.Declarative;
using Velvolor.Declarative.Annotations;

using Velvolor.Domain;
using Velvolor.Domain.Enums;
using Velvolor.Domain.Models;
using Velvolor.Domain.PrintDynamicModels;

using Velvolor.Business;
using Velvolor.Business.Process;
using Velvolor.Business.Configs;
using Velvolor.Business.Transfer;

using Grassland.Dynamics.Controls;

namespace Velvolor.Enterprise.Applications {
    /// <summary>
    /// ProductOptionsEditV.xaml 的交互逻辑
    /// </summary>
    public partial class ProductOptionsEditV : UserControl {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ProductOptionsEditV() {
            // Loads the XAML-defined layout and its named elements. This must run before anything
            // touches those elements, or they are still null. The view has no logic of its own;
            // its behaviour comes from the markup.
            InitializeComponent();
        }
    }
}
