/*
 * Edit view for material return notes; it binds the view model passed to its constructor as its
 * data context.
 */
using System.Windows;
using System.Windows.Controls;
using Grassland.Applications;
using Grassland.Infrastructure;
using Grassland.Enterprise.Domain;

namespace Grassland.MRP.Applications
{
    public partial class MRNEditV : UserControl
    {
        public MRNEditV(MRNEditVM vm) {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
