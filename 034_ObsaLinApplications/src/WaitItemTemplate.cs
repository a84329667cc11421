/*
 * A template selector that shows string items with WaitingTemplate and every other item with
 * ItemTemplate.
 */
namespace ObsaLin.Applications
{
    using System.Windows;
    using System.Windows.Controls;

    public class WaitItemTemplate : DataTemplateSelector
    {
        public DataTemplate WaitingTemplate { get; set; }

        public DataTemplate ItemTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A null item isn't a string, so it falls through to ItemTemplate.
            if (item is string)
            {
                return WaitingTemplate;
            }

            return ItemTemplate;
        }
    }
}
