/*
 * Ribbon tab view for customers, paired by its attribute with CustomerContextualTabV; the
 * constructor loads the XAML layout and makes the given CustomerTabVM its data context, so
 * bindings reach that view model's commands.
 */
using Grassland.Infrastructure;
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Domain;


namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for CustomerTabV.xaml
    /// </summary>
    [RibbonContextualAttribute(typeof(CustomerContextualTabV))]
    public partial class CustomerTabV
    {
        public CustomerTabV(CustomerTabVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
