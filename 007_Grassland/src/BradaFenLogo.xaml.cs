/*
 * WPF user control whose visible content comes from its companion XAML markup.
 */
namespace Grassland
{
    #region Using Directives

    using System.Windows.Controls;

    #endregion // using directives

    #region Public classes

    public partial class BradaFenLogo : UserControl
    {
        public BradaFenLogo()
        {
            // Builds the markup's elements; without this call the control renders empty.
            InitializeComponent();
        }
    }

    #endregion // public classes
}
