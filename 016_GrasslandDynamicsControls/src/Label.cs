/*
 * Produces caption text for a property named by the For path on the DataContext once the control
 * has loaded. PropertyHelper resolves the path. For an int or nullable int property whose name,
 * minus its last two characters, matches a property on the same owning type, the caption is that
 * sibling's name passed through ToSeparatedWords. Otherwise it comes from GetDisplayName of the
 * final property. Any failure, or a missing DataContext, falls back to the raw For string.
 */
using Grassland.Declarative;
using Grassland.Dynamics.Controls.Properties;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Dynamics.Controls {
    public class Label : Control {
        public static readonly DependencyProperty ForProperty = DependencyProperty.Register(
           "For", typeof(String), typeof(Grassland.Dynamics.Controls.Label),
           new UIPropertyMetadata(null)
       );

        public String For {
            get {
                return (String)GetValue(ForProperty);
            }
            set {
                SetValue(ForProperty, value);
            }
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(String), typeof(Grassland.Dynamics.Controls.Label),
            new UIPropertyMetadata(null)
        );

        public String Text {
            get {
                return (String)GetValue(TextProperty);
            }
            set {
                SetValue(TextProperty, value);
            }
        }



        public Label() {
            this.Loaded += this.Label_Loaded;
            if (this.Text == null) {
                this.Text = this.For;
            }
            // Keeps the label out of the keyboard Tab order.
            this.IsTabStop = false;
        }

        private void Label_Loaded(object sender, RoutedEventArgs e) {



            if (this.DataContext != null && !string.IsNullOrEmpty(this.For)) {
                try {
                    var propertyPathInfoArray = PropertyHelper.GetPropertyPath(this.DataContext, this.For);
                    Type lastType = propertyPathInfoArray.Last().PropertyType;
                    if (lastType.IsGenericType && lastType.GetGenericTypeDefinition() == typeof(Nullable<>))
                        lastType = lastType.GetGenericArguments()[0];

                    if (lastType == typeof(int)) {
                        Type finalType = this.DataContext.GetType();
                        // The owning type is the DataContext's type for a one-segment path,
                        // otherwise the type of the second-to-last property in the path.
                        if (propertyPathInfoArray.Count() > 1) {
                            finalType = propertyPathInfoArray[propertyPathInfoArray.Count() - 2].PropertyType;
                        }
                        // For example, CustomerId (10 characters) becomes Customer via
                        // Substring(0, 8); a name shorter than two characters throws and lands in
                        // the catch below.
                        string entityName = propertyPathInfoArray.Last().Name.Substring(0, propertyPathInfoArray.Last().Name.Count() - 2);
                        if (finalType.GetProperties().Select(x => x.Name).Contains(entityName)) {

                            PropertyInfo pi = finalType.GetProperties().First(x => x.Name == entityName);

                            this.Text = pi.Name.ToSeparatedWords();
                            return;
                        }
                    }

                    string text = propertyPathInfoArray.Last().GetDisplayName();
                    this.Text = text;
                }
                catch {
                    this.Text = this.For;
                }
            }
            else if (!string.IsNullOrEmpty(this.For)) {
                this.Text = this.For;
            }
        }

        static Label() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Grassland.Dynamics.Controls.Label), new FrameworkPropertyMetadata(typeof(Grassland.Dynamics.Controls.Label)));
        }
    }
}
