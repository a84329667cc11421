/*
 * Code-behind for a WPF user control whose constructor only loads the content defined in its XAML.
 */
using System.Windows.Controls;

namespace Grassland.MRP.Applications {
  /// <summary>
  /// WorkOrderEditLinesV.xaml 的交互逻辑
  /// </summary>
  public partial class WorkOrderEditLinesV:UserControl {
    public WorkOrderEditLinesV() {
      InitializeComponent();
    }
  }
}
