/*
 * Backs a WPF user control whose content and behavior are defined entirely in its XAML markup.
 */
using Grassland.Enterprise.Domain;
using System.ComponentModel.DataAnnotations.Schema;
using Grassland.Infrastructure;
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// Interaction logic for CurrencySettingsV.xaml
    /// </summary>
    public partial class CurrencySettingsV : UserControl
    {
        public CurrencySettingsV()
        {
            // Builds the element tree from the XAML; without it the control renders empty.
            InitializeComponent();
        }
    }
}
