/*
 * Code-behind that loads the XAML and makes the injected view model the data context for every
 * binding in the control.
 */
namespace Grassland.Enterprise.Applications
{
	using System.Windows;
	using System.Windows.Controls;
	/// <summary>
	/// Interaction logic for AccountTransactionReportGenerator.xaml
	/// </summary>
	public partial class AccountTransactionReportGenerator : UserControl
	{
		public AccountTransactionReportGenerator(AccountTransactionReportGeneratorVM vm)
		{
			InitializeComponent();
			// Set after InitializeComponent so the bindings declared in XAML resolve against the
			// view model.
			this.DataContext = vm;
		}
	}
}
