using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
	/// <summary>
	/// Interaction logic for CurrencySettingsV.xaml
	/// </summary>
	public partial class CurrencySettingsV : UserControl
	{
		public CurrencySettingsV()
		{
			// Only loads the XAML, which holds the advanced settings checkbox.
			InitializeComponent();
		}
	}
}
