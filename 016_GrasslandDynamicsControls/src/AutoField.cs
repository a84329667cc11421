/*
 * Hosts either an Editor or a Display for the property named by For, chosen by the FieldType
 * attached property. Because FieldType inherits down the element tree, a container can switch all
 * nested fields at once.
 */
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Dynamics.Controls
{
    public class AutoField:Control
    {
        /// <summary>
        /// The value inherits, so setting it on an ancestor applies to every AutoField below it;
        /// the default is Display.
        /// </summary>
        public static readonly DependencyProperty FieldTypeProperty = DependencyProperty.RegisterAttached("FieldType",typeof(GenerationType),typeof(AutoField),new FrameworkPropertyMetadata(GenerationType.Display,FrameworkPropertyMetadataOptions.Inherits));

        static AutoField()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AutoField), new FrameworkPropertyMetadata(typeof(AutoField)));
        }
        public static void SetFieldType(UIElement element, GenerationType value)
        {
            element.SetValue(FieldTypeProperty, value);
        }
        public static GenerationType GetFieldType(UIElement element)
        {
            return (GenerationType)element.GetValue(FieldTypeProperty);
        }
        public string For
        {
            get; set;
        }
        public GenerationType Type
        {
            get; set;
        }
        public AutoField()
        {
            IsTabStop = false;
            Type = GenerationType.Display;
        }
        public override void OnApplyTemplate()
        {
          ContentControl contentControl=  this.GetTemplateChild("PART_ContentControl") as ContentControl;
            ContentGenerator container = new ContentGenerator();
            contentControl.VerticalAlignment = VerticalAlignment.Stretch;
            contentControl.HorizontalAlignment = HorizontalAlignment.Stretch;
            contentControl.IsTabStop = false;
           // Type is overwritten with the inherited attached value, so assigning Type directly
           // does not decide which child is built.
           Type = GetFieldType(this);
            switch (Type)
            {
                case GenerationType.Edit:

                    // DataContext is given to the child as a local value when the template is
                    // applied, so later DataContext changes on this control do not reach it.
                    contentControl.Content = new Editor {DataContext =this.DataContext, For = For , VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = HorizontalAlignment.Stretch };
                    break;
                case GenerationType.Display:
                    contentControl.Content =new Display { DataContext = this.DataContext,For = For, VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = HorizontalAlignment.Stretch };
                    break;
                // Any other value leaves the content part as the template defines it.
                default:
                    break;
            }


            base.OnApplyTemplate();
        }
    }
}
