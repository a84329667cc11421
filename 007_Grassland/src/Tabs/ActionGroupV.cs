/*
 * Builds a ribbon group in code against its data context: the header binds to Name, the items bind
 * to Actions, and a selector renders each item with either a normal or a split button template.
 */
using Grassland.Applications;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Data;

namespace Grassland.Tabs
{
    public class ActionGroupV : RibbonGroup
    {
        public ActionGroupV()
            : base()
        {
            // This dictionary has to be merged before the FindResource calls below, because the
            // two button templates are looked up there and FindResource throws when a key is
            // missing.
            ResourceDictionary rd = new ResourceDictionary();
            rd.Source =new Uri( "/Grassland;component/RibbonTabResources.xaml", UriKind.Relative);
            Resources.MergedDictionaries.Add(rd);

            var header = new Binding("Name");
            this.SetBinding(HeaderedItemsControl.HeaderProperty, header);

            var itemsSource = new Binding("Actions");
            this.SetBinding(ItemsControl.ItemsSourceProperty, itemsSource);

            var selector = new RibbonButtonTemplateSelector()
                        {
                            NormalButtonTemplate = (DataTemplate)this.FindResource("normalButton"),
                            SplitButtonTemplate = (DataTemplate)this.FindResource("splitButton")
                        };
            this.ItemTemplateSelector = selector;
        }
    }
}
