/*
 * Code-behind for a user control that only loads its XAML-defined content through
 * InitializeComponent when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarbeZo.Applications
{
    /// <summary>
    /// Interaction logic for BranchSelectionV.xaml
    /// </summary>
    public partial class BranchSelectionV : UserControl
    {
        public BranchSelectionV()
        {
            InitializeComponent();
        }
    }
}
