using System.Windows.Controls.Ribbon;

namespace Grassland.Applications
{
    /// <summary>
    /// The contextual ribbon tab of a screen: one ribbon group per TabActionGroup of its
    /// ActionVM, one button (or split button) per TabAction. Derived views carry
    /// [RibbonContextual] and are paired with their XxxActionVM by name.
    /// </summary>
    public partial class ActionV : RibbonTab
    {
        public ActionV()
        {
            InitializeComponent();
        }
    }
}
