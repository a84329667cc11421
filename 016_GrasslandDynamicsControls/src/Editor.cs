using System.Windows;
using System.Windows.Controls;

namespace Grassland.Dynamics.Controls
{
    /// <summary>
    /// The editor of the DataContext's property at the path For, made by the ContentGenerator from
    /// the property's type and data annotations.
    /// </summary>
    public class Editor : ContentControl
    {
        // The form styles the generated editors take (formTextBox, formComboBox, ...).
        private static ResourceDictionary forms;

        public Editor()
        {
            IsTabStop = false;
            Resources.MergedDictionaries.Add(forms ?? (forms = new ResourceDictionary
            {
                Source = new System.Uri("/Grassland.Dynamics.Controls;component/Themes/Forms.xaml", System.UriKind.Relative)
            }));
            DataContextChanged += (s, e) => Generate();
            Loaded += (s, e) => { if (Content == null) Generate(); };
        }

        public string For { get; set; }

        private void Generate()
        {
            Content = new ContentGenerator().generateEditorContent(DataContext, For, this, null);
        }
    }
}
