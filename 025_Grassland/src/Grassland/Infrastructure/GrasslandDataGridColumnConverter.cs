/*
 * Turns one CollectionColumnViewModel into a GrasslandDataGridColumnModel. A column template is
 * passed through on its own; otherwise the header, binding, format, visibility binding, width and
 * cell style key are all taken from the model.
 */
using System.Windows.Controls;
using System.Windows.Data;
using Grassland.Foundation.ViewModels;

namespace Grassland.Infrastructure
{
	public class GrasslandDataGridColumnConverter
	{
		public static GrasslandDataGridColumnModel Convert(CollectionColumnViewModel model, GrasslandDataGrid bindingSource)
		{
			if (model.ColumnTemplate != null)
			{
				var colModel = new GrasslandDataGridColumnModel
				{ 
					Column = model.ColumnTemplate as DataGridColumn
				};
				return colModel;
			}

			var xmodel = new GrasslandDataGridColumnModel
			{
				Header = model.ColumnName,
				Binding = new Binding(model.Path),
				Width = new DataGridLength(model.Width),
				ElementStyle = model.ElementStyle
				
			};
			if (model.Binding != null)
			{
				xmodel.Binding = model.Binding as BindingBase;
			}
			if (!string.IsNullOrEmpty(model.Format) && xmodel.Binding != null)
			{
				xmodel.Binding.StringFormat = model.Format;
			}
			if (model.VisibilityPath != null)
			{
				var b = new Binding(model.VisibilityPath);
				// The source is fixed to the grid's DataContext at conversion time. It does not
				// follow later changes until the columns are generated again.
				b.Source = bindingSource.DataContext;
				b.Converter = new BooleanToVisibilityConverter();
				xmodel.VisibilityBinding = b;
			}
            
			// The sign of Width picks the unit: a positive value stays in pixels, 0 becomes a
			// default DataGridLength, and a negative value is a star weight, so -2 gives 2*.
			if (model.Width == 0)
			{
				xmodel.Width = new DataGridLength();
			}
			if (model.Width < 0)
			{
				xmodel.Width = new DataGridLength(-model.Width, DataGridLengthUnitType.Star);
			}
			switch (model.Alignment)
			{
				case ColumnAlignment.Center:
					xmodel.CellStyle = "centerCellStyle";
					break;
				case ColumnAlignment.Right:
					xmodel.CellStyle = "rightCellStyle";
					break;
			}
			// An explicit CellStyle key wins over the key chosen by alignment.
			if (!string.IsNullOrEmpty(model.CellStyle))
			{
				xmodel.CellStyle = model.CellStyle;
			}

			return xmodel;
		}
	}
}
