/*
 * Picks a WPF row template: EmptyTemplate unless the item is an InvoiceLineVM whose Model.Item has
 * text.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    public class TemplateEmptyFillSelector : DataTemplateSelector
    {
        public DataTemplate FilledTemplate { get; set; }
        public DataTemplate EmptyTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Null items, other types and lines with a null or empty Item all fall through to
            // EmptyTemplate.
            if (item == null ||
                item is InvoiceLineVM == false ||
                string.IsNullOrEmpty((item as InvoiceLineVM).Model.Item))
            {
                return EmptyTemplate;
            }

            return FilledTemplate;
        }
    }
}
