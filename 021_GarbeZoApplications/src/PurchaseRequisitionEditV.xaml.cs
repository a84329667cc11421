/*
 * Code-behind for the purchase requisition edit control, which holds no logic beyond its
 * constructor.
 */
using Grassland.Applications;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using System.Windows.Controls;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using GarbeZo.Common;


namespace GarbeZo.Applications
{
    /// <summary>
    /// Interaction logic for PurchaseRequisitionEditV.xaml
    /// </summary>
    public partial class PurchaseRequisitionEditV : UserControl
    {
        public PurchaseRequisitionEditV()
        {
            // Loads the XAML layout; without it the control is empty and its named elements stay
            // null.
            InitializeComponent();
        }
    }
}
