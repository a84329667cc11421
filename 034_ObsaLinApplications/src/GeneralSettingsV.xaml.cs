/*
 * A user control whose bindings resolve against the GeneralSettingsVM passed to its constructor.
 */
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    public partial class GeneralSettingsV : UserControl
    {
        public GeneralSettingsV(GeneralSettingsVM vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;
        }
    }
}
