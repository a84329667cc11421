/*
 * A WPF user control with no code-behind logic; its content and behaviour come from its XAML
 * markup.
 */
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace Grassland.Enterprise.Applications
{
  /// <summary>
  /// TaxTableSelectionV.xaml の相互作用ロジック
  /// </summary>
  [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
  public partial class TaxTableSelectionV : UserControl
  {
    public TaxTableSelectionV()
    {
      // Builds the XAML-defined content, so named elements stay null until this call returns.
      InitializeComponent();
    }

  }
}
