/*
 * Describes a column of a collection view. ColumnAlignment gives left, center or right placement.
 * CollectionColumnViewModel holds the column name, value and visibility paths, a binding object,
 * width, alignment, format, cell and element style names and a template object.
 */
namespace Grassland.Foundation.ViewModels
{
    public enum ColumnAlignment
    {
        Left,
        Center,
        Right
    }

    public class CollectionColumnViewModel
    {
        public string ColumnName { get; set; }
        public string Path { get; set; }
        public string VisibilityPath { get; set; }
        public double Width { get; set; }
        public object Binding { get; set; }
        public ColumnAlignment Alignment { get; set; }
        public object ColumnTemplate { get; set; }
        public string Format { get; set; }
        public string CellStyle { get; set; }
        public string ElementStyle { get; set; }
    }
}
