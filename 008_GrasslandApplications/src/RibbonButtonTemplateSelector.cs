/*
 * Lets WPF choose a button template per item. TabAction items with Split set get
 * SplitButtonTemplate, and everything else, including null or other types, gets
 * NormalButtonTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Applications
{
    public class RibbonButtonTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NormalButtonTemplate { get; set; }
        public DataTemplate SplitButtonTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is TabAction && (item as TabAction).Split)
            {
                return SplitButtonTemplate;
            }
            else
            {
                return NormalButtonTemplate;
            }
        }
    }
}
