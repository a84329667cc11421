/*
 * Code-behind for a save/cancel control whose progress text and split-button drop-down content are
 * set through two dependency properties; their change callbacks push each new value into the named
 * elements txtProgress and splitButton.
 */
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Infrastructure
{
    /// <summary>
    /// DocumentSaveCancelV.xaml 的交互逻辑
    /// </summary>
    public partial class DocumentSaveCancelV 
    {

        public static readonly DependencyProperty ProgressTextProperty =
            DependencyProperty.Register("ProgressText", typeof(string), typeof(DocumentSaveCancelV),
                new UIPropertyMetadata("Progressing", new PropertyChangedCallback(progressTextChanged)));

        public string ProgressText
        {
            get { return (string)GetValue(ProgressTextProperty); }
            set { SetValue(ProgressTextProperty, value); }

        }

        public static readonly DependencyProperty SubmitChoicesProperty =
             DependencyProperty.Register("SubmitChoices", typeof(object), typeof(DocumentSaveCancelV),
                 new UIPropertyMetadata(null, new PropertyChangedCallback(dropdownChanged)));

        public object SubmitChoices
        {
            get { return GetValue(SubmitChoicesProperty); }
            set { SetValue(SubmitChoicesProperty, value); }

        }

        public DocumentSaveCancelV()
        {
            InitializeComponent();
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Choosing a menu item closes the split button's drop-down.
            splitButton.IsOpen = false;
        }

        /// <summary>
        /// A plain CLR property rather than a dependency property, so it cannot be the target of a
        /// binding and raises no change notification.
        /// </summary>
        public bool ShowSave { get; set; }

        private static void progressTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A null new value is ignored, so setting ProgressText to null leaves the last text on
            // screen.
            if (sender != null && e.NewValue != null)
            {
                (sender as DocumentSaveCancelV).txtProgress.Text = e.NewValue.ToString();
            }
        }

        private static void dropdownChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A null value is likewise skipped, which leaves the previous drop-down content in
            // place.
            if (sender != null && e.NewValue != null)
            {
                (sender as DocumentSaveCancelV).splitButton.DropDownContent = e.NewValue;
                return;
            }
        }
    }
}
