/*
 * Carries one column description from the converter to GrasslandDataGrid. When Column is set, the
 * grid adds it as is; CellStyle and ElementStyle are resource keys.
 */
using System.Windows.Controls;
using System.Windows.Data;
using Grassland.Foundation.ViewModels;

namespace Grassland.Infrastructure
{
	public class GrasslandDataGridColumnModel
	{
		public string Header { get; set; }
		public BindingBase Binding { get; set; }
		public BindingBase VisibilityBinding { get; set; }
		public DataGridLength Width { get; set; }
		public string CellStyle { get; set; }
		public string ElementStyle { get; set; }
		public DataGridColumn Column { get; set; }
	}
}
