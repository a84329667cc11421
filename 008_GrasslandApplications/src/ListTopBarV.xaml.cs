/*
 * Code-behind for a list top bar that exposes a bindable DataGrid target, and whose search box
 * runs the view model's search when Return is pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Grassland.Applications
{
	/// <summary>
	/// ListTopBarV.xaml 的交互逻辑
	/// </summary>
	public partial class ListTopBarV : UserControl
	{
		/// <summary>
		/// Registering it as a dependency property with a null default lets XAML bind the target
		/// grid.
		/// </summary>
		public static readonly DependencyProperty TargetDataGridProperty = DependencyProperty.Register("TargetDataGrid",typeof(DataGrid),typeof(ListTopBarV),new UIPropertyMetadata(null));
		public DataGrid TargetDataGrid
		{
			get { return (DataGrid)GetValue(TargetDataGridProperty); }
			set { SetValue(TargetDataGridProperty, value); }
		}
		
		public ListTopBarV()
		{
			InitializeComponent();
			txtSearch.PreviewKeyDown += new KeyEventHandler(txtSearch_PreviewKeyDown);
		}

		void txtSearch_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Does nothing unless the DataContext is a ListTopBarVM. PreviewKeyDown sees the key
			// before the text box handles it.
			if(DataContext is ListTopBarVM&&e.Key==Key.Return)
			{
				ListTopBarVM vm = DataContext as ListTopBarVM;
				vm.Search();
			}
		}
	}
}
