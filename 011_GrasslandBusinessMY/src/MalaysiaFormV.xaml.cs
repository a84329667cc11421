/*
 * A wizard page that binds its controls to the view model it is given and passes the wizard's
 * Finish call on to that model.
 */
using ObsaLin.Common;

using System.Windows.Controls;

namespace Grassland.Business.MY
{
    public partial class MalaysiaFormV : UserControl, IWizardPage
    {
        MalaysiaFormVM vm;

        public MalaysiaFormV(MalaysiaFormVM vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;

            // The model is kept in a field so Finish can reach it without casting DataContext.
            this.vm = vm;
        }

        public string Title => "POS System Setup";

        public string Description => "Please fill in fields below.";

        public void Finish()
        {
            this.vm.Finish();
        }
    }
}
