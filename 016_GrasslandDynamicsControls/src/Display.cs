/*
 * Shows generated read-only content for a value on its DataContext. A ContentGenerator is given
 * the DataContext, For, Text, the control itself and two template parts, and the content it
 * returns is placed in the PART_ContenControl presenter. Generation runs when the template is
 * applied and again on every DataContext change, but the change handler does nothing until
 * OnApplyTemplate has found the text box and image parts. Whenever content comes back, the
 * PART_Copy image is hidden.
 */
using Grassland.Dynamics.Controls.Properties;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Dynamics.Controls {
    public class Display : System.Windows.Controls.Control {
        static Display() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Display), new FrameworkPropertyMetadata(typeof(Display)));
        }

        /// <summary>
        /// Plain CLR property rather than a dependency property, so it cannot be a binding target,
        /// and changing it does not regenerate content.
        /// </summary>
        public String For { get; set; }

        public String Text { get; set; }

        private System.Windows.Controls.TextBox textBox;

        private FontAwesome.WPF.ImageAwesome image;

        private System.Windows.Controls.ContentControl contentControl;

        public Display() {
            this.DataContextChanged += this.Display_DataContextChanged;
        }

        private void Display_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            if (this.textBox != null && this.image != null) {
                ContentGenerator generator = new ContentGenerator();
                var tempTextControl = generator.generateDisplayContent(this.DataContext, this.For, this.Text, this, this.textBox, this.image);
                if (tempTextControl != null) {
                    this.contentControl.Content = tempTextControl;
                    this.image.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        public override void OnApplyTemplate() {
            this.textBox = this.GetTemplateChild("PART_TextBox") as TextBox;
            this.image = this.GetTemplateChild("PART_Copy") as FontAwesome.WPF.ImageAwesome;
            this.contentControl = this.GetTemplateChild("PART_ContenControl") as System.Windows.Controls.ContentControl;

            ContentGenerator generator = new ContentGenerator();
            var content = generator.generateDisplayContent(this.DataContext, this.For, this.Text, this, this.textBox, this.image);
            if (content != null) {
                this.contentControl.Content = content;
                this.image.Visibility = System.Windows.Visibility.Hidden;
            }
            base.OnApplyTemplate();
        }
    }
}
