/*
 * A DataGrid whose columns are built from a list of CollectionColumnViewModel descriptions.
 * GrasslandDataGridColumnConverter turns each description into a GrasslandDataGridColumnModel, and
 * GenerateColumns turns that into a DataGridColumn. Assigning a new list to ColumnCollection
 * rebuilds the generated columns, then puts any other columns back at positions given by the
 * attached Order property. A sort also hands a path or header text to SortCommand. When row
 * headers have a width, a left click inside a row toggles that row's selection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Grassland.Foundation.ViewModels;

namespace Grassland.Infrastructure
{
	public class GrasslandDataGrid : DataGrid
	{
		/// <summary>
		/// The callback runs when a different list instance is assigned; adding or removing items
		/// in the same list does not rebuild the columns.
		/// </summary>
		public static readonly DependencyProperty ColumnCollectionProperty = DependencyProperty.Register("ColumnCollection", typeof (List<CollectionColumnViewModel>), typeof (GrasslandDataGrid), new UIPropertyMetadata(columnCollectionSet));

		public static readonly DependencyProperty NoItemProperty = DependencyProperty.Register("NoItem", typeof (bool), typeof (GrasslandDataGrid), new PropertyMetadata(false));

		public static readonly DependencyProperty NoItemTemplateProperty = DependencyProperty.Register("NoItemTemplate", typeof (object), typeof (GrasslandDataGrid), new PropertyMetadata(null));

		public static readonly DependencyProperty IsInProgressProperty = DependencyProperty.Register("IsInProgress", typeof (bool), typeof (GrasslandDataGrid), new PropertyMetadata(false));

		public static readonly DependencyProperty IsInProgressTemplateProperty = DependencyProperty.Register("IsInProgressTemplate", typeof (object), typeof (GrasslandDataGrid), new PropertyMetadata(0));

		public static readonly DependencyProperty SortCommandProperty = DependencyProperty.Register("SortCommand", 
			typeof (ICommand), typeof (GrasslandDataGrid), new PropertyMetadata(null));

		/// <summary>
		/// Read from each non-generated column in GenerateColumns: zero or more is an index from
		/// the start, negative counts from the end, so the default -1 puts the column last and -2
		/// just before the last.
		/// </summary>
		public static readonly DependencyProperty OrderProperty = DependencyProperty.RegisterAttached("Order",
			typeof(int), typeof(GrasslandDataGrid), new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

		#region -DependencyProperty-

		static GrasslandDataGrid()
		{
			var metadata = new FrameworkPropertyMetadata(typeof (GrasslandDataGrid));
			// WPF then looks for a default style keyed to GrasslandDataGrid instead of the one for
			// DataGrid.
			DefaultStyleKeyProperty.OverrideMetadata(typeof (GrasslandDataGrid), metadata);
		}

		public List<CollectionColumnViewModel> ColumnCollection
		{
			get { return ((List<CollectionColumnViewModel>) GetValue(ColumnCollectionProperty)); }
			set { SetValue(ColumnCollectionProperty, value); }
		}

		private static void columnCollectionSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// A null or non-list value leaves the current columns in place.
			if (e.NewValue is List<CollectionColumnViewModel>)
			{
				(d as GrasslandDataGrid).GenerateColumns();
			}
		}

		public bool NoItem
		{
			get { return (bool) GetValue(NoItemProperty); }
			set { SetValue(NoItemProperty, value); }
		}

		public object NoItemTemplate
		{
			get { return GetValue(NoItemTemplateProperty); }
			set { SetValue(NoItemTemplateProperty, value); }
		}

		public bool IsInProgress
		{
			get { return (bool) GetValue(IsInProgressProperty); }
			set { SetValue(IsInProgressProperty, value); }
		}

		public object IsInProgressTemplate
		{
			get { return GetValue(IsInProgressTemplateProperty); }
			set { SetValue(IsInProgressTemplateProperty, value); }
		}

		public ICommand SortCommand
		{
			get { return (ICommand) GetValue(SortCommandProperty); }
			set { SetValue(SortCommandProperty, value); }
		}
		#endregion

		/// <summary>
		/// Columns built by the previous GenerateColumns call; anything else in Columns is treated
		/// as a declared column and carried over on the next rebuild.
		/// </summary>
		private List<DataGridColumn> generatedColumns = new List<DataGridColumn>();

		public GrasslandDataGrid()
		{
			// Off so the bound items add no columns of their own next to the ones built from
			// ColumnCollection.
			AutoGenerateColumns = false;
			PreviewMouseLeftButtonDown += GrasslandDataGrid_PreviewMouseLeftButtonDown;
		}

		void GrasslandDataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// With a zero row header width, clicks behave as in a plain DataGrid. Otherwise a
			// click inside a row flips IsSelected and is marked handled, so the grid's own
			// selection handling for that click does not run.
			if (RowHeaderWidth == 0)
				return;
			var parent = sender as UIElement;
			if (parent != null)
			{
				// An OriginalSource that is not a UIElement, such as a text content element, finds
				// no row, and the click is left alone.
				var row = FindVisualParent<DataGridRow>(e.OriginalSource as UIElement);
				if (row != null)
				{
					row.IsSelected = !row.IsSelected;
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Walks up the visual tree from the element itself and returns the first element of type
		/// T, or null once the root is passed.
		/// </summary>
		private static T FindVisualParent<T>(UIElement element) where T : UIElement
		{
			var parent = element;
			while (parent != null)
			{
				var correctlyTyped = parent as T;
				if (correctlyTyped != null)
				{
					return correctlyTyped;
				}

				parent = System.Windows.Media.VisualTreeHelper.GetParent(parent) as UIElement;
			}

			return null;
		}

		protected override void OnSorting(DataGridSortingEventArgs eventArgs)
		{
			// Runs first so the Sorting event and the built-in sort still happen. A text column
			// with a Binding sends the Binding's PropertyPath object; any other column sends its
			// header text, so the command gets two kinds of parameter.
			base.OnSorting(eventArgs);

			if (SortCommand != null)
			{
				if (eventArgs.Column is DataGridTextColumn && (eventArgs.Column as DataGridTextColumn).Binding is Binding)
				{
					var b = (eventArgs.Column as DataGridTextColumn).Binding as Binding;
					SortCommand.Execute(b.Path);
				}
				else
				{
					SortCommand.Execute(eventArgs.Column.Header.ToString());
				}
				
			}
		}

		private void GenerateColumns()
		{
			if (ColumnCollection != null)
			{
				// Snapshot the current columns before clearing so they can be reinserted; columns
				// generated by an earlier call are left out.
				var oldCols = Columns.Where(c => !generatedColumns.Contains(c)).ToList();
				Columns.Clear();
				ColumnCollection.ForEach(model =>
				                              {
					                              // The converter returns either a ready column from a
					                              // column template or a description that is turned
					                              // into a DataGridTextColumn here.
					                              var columnModel = GrasslandDataGridColumnConverter.Convert(model, this); 
					                              if (columnModel.Column == null)
													  {

				                                  var col = new DataGridTextColumn();
				                                  col.Header = columnModel.Header;
												  if (!string.IsNullOrEmpty(columnModel.CellStyle))
												  {
													  // CellStyle and ElementStyle hold resource keys;
													  // FindResource throws when the key is not found.
													  col.CellStyle = this.FindResource(columnModel.CellStyle) as Style;
												  }
				                                  if (columnModel.VisibilityBinding != null)
				                                  {
					                                  BindingOperations.SetBinding(col, DataGridColumn.VisibilityProperty, columnModel.VisibilityBinding);
				                                  }
				                                  col.Binding = columnModel.Binding;
				                                  col.ClipboardContentBinding = columnModel.Binding;
				                                  col.Width = columnModel.Width;
				                                  if (!string.IsNullOrEmpty(columnModel.ElementStyle))
				                                  {
					                                  col.ElementStyle = this.FindResource(columnModel.ElementStyle) as Style;
				                                  }
				                                  Columns.Add(col);
				                              }
				                              else
				                              {
					                              Columns.Add(columnModel.Column);
				                              }
				                              });
				// Recorded before the old columns go back in, so the next call treats only these
				// as generated.
				generatedColumns = Columns.ToList();
				// Columns are inserted one at a time, so a negative Order counts against the
				// current count, which includes earlier inserts. With three generated columns, two
				// old columns at -1 land at 3 and then 4. A positive Order above the count makes
				// Insert throw.
				oldCols.ForEach(x =>
				                {
					                var order = (int) x.GetValue(OrderProperty);
					                if (order >= 0)
						                Columns.Insert(order, x);
					                else
						                Columns.Insert(Columns.Count + order + 1, x);
				                });
			}
		}
	}
}
