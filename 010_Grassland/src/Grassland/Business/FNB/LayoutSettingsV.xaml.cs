/*
 * Shows the floor plan of a LayoutSettingsVM and asks it to add a table wherever the plan is
 * clicked.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Grassland.Business.FNB
{
    /// <summary>
    /// The floor-plan editor.
    /// </summary>
    public partial class LayoutSettingsV : UserControl
    {
        public LayoutSettingsV(LayoutSettingsVM vm)
        {
            InitializeComponent();

            this.DataContext = vm;
        }

        private void plan_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The position is measured relative to the plan element, not the whole control.
            var point = e.GetPosition(this.plan);

            (this.DataContext as LayoutSettingsVM).AddTable(point.X, point.Y);
        }
    }
}
