/*
 * Builds DataGrid columns in code. One is a hyperlink column whose cell template is assembled as
 * XAML text and parsed at run time. The other is a text column that shows a converted relative
 * time, with the exact timestamp as its tooltip. Both share one width rule and copy the raw bound
 * value to the clipboard.
 */
namespace Grassland.Infrastructure
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Windows.Controls;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;
    using System.Windows.Documents;

    public class DataGridColumnHelper
    {
        public static DataGridTemplateColumn GenerateLink(string columnName, string path, string command, double width = 0)
        {
            var col = new DataGridTemplateColumn() { Header = columnName };
            col.ClipboardContentBinding = new Binding(path);
            col.SortMemberPath = path;

            // A width of 0 falls back to a default DataGridLength, a positive width stays in
            // pixels, and a negative width becomes a star share; for example, -2 gives 2*.
            col.Width = width;
            if (width == 0) col.Width = new DataGridLength();
            if (width < 0) col.Width = new DataGridLength(-width, DataGridLengthUnitType.Star);
            var template = new StringBuilder();

            template.Append("<DataTemplate ");
            template.Append("xmlns='http://schemas.microsoft.com/winfx/");
            template.Append("2006/xaml/presentation' ");
            template.Append("xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' >");

            template.Append("<TextBlock>");
            // The command is looked up by name on the DataGrid's DataContext, and the row item
            // itself is the parameter. command and path are inserted into the markup as-is, so
            // they must form valid binding paths.
            template.AppendFormat("<Hyperlink CommandParameter=\"{{Binding}}\" Command=\"{{Binding DataContext.{0}, RelativeSource={{RelativeSource AncestorType=DataGrid}}}}\" >", command);
            template.AppendFormat("<TextBlock Text=\"{{Binding {0}}}\" />", path);
            template.Append("</Hyperlink>");
            template.Append("</TextBlock>");

            template.Append("</DataTemplate>");
            col.CellTemplate = (DataTemplate)XamlReader.Parse(template.ToString()); // make a template out of the string that defines the dynamic column

            return col;
        }

        public static DataGridTextColumn GenerateRelativeTime(string columnName, string path, double width = 0) {

            var col = new DataGridTextColumn() { Header = columnName };
           
            var bind = new Binding(path);
            bind.Converter = new RelativeTimeConverter();

            col.Binding = bind;

            col.ClipboardContentBinding = new Binding(path);

            col.Width = width;
            if (width == 0) col.Width = new DataGridLength();


            if (width < 0) col.Width = new DataGridLength(-width, DataGridLengthUnitType.Star);
            
            var datebind = new Binding(path);
            // "g" is the general short date and time pattern of the culture the binding uses.
            datebind.StringFormat = "g";

            var style = new Style();
            style.TargetType = typeof(DataGridCell);

            style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
            style.Setters.Add(new Setter(TextBlock.ToolTipProperty, datebind));

            col.CellStyle = style;

            return col;
        }
    }
}
