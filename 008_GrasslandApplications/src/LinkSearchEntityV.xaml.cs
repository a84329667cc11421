/*
 * Starts a search when the user presses Return or Tab in a TextBox supplied from outside this
 * control. Assigning LinkTextBox moves the key handler from the old box to the new one. The
 * handler passes the box's text to the data context's Find. LinkSearchEntityVSample returns fixed
 * item and collection names, and its setters discard any value.
 */
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Applications
{
    /// <summary>
    /// LinkSearchEntityV.xaml 的交互逻辑
    /// </summary>
    public partial class LinkSearchEntityV : UserControl
    {
        public bool ShowSearch { get; set; }
        public LinkSearchEntityV()
        {
            InitializeComponent();
        }

        public TextBox LinkTextBox
        {
            get { return (TextBox)GetValue(LinkTextBoxProperty); }
            set { SetValue(LinkTextBoxProperty, value); }
        }
        public static readonly DependencyProperty LinkTextBoxProperty =
            DependencyProperty.Register("LinkTextBox", typeof(TextBox), typeof(LinkSearchEntityV),
            new UIPropertyMetadata(null, linkTextBoxChanged));

        /// <summary>
        /// Attaching to the new box and detaching from the old one means only the current box
        /// starts searches; setting null just detaches.
        /// </summary>
        private static void linkTextBoxChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            LinkSearchEntityV panel = sender as LinkSearchEntityV;
            TextBox newTextBox = args.NewValue as TextBox;
            TextBox oldTextBox = args.OldValue as TextBox;

            if (newTextBox != null)
            {
                newTextBox.KeyDown += panel.newTextBox_KeyDown;
            }
            if (oldTextBox != null)
            {
                oldTextBox.KeyDown -= panel.newTextBox_KeyDown;
            }
        }

        private void newTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {

            // Tab also triggers the search, so it runs when focus leaves the box as well as on
            // Enter.
            if (e.Key==System.Windows.Input.Key.Return||e.Key==System.Windows.Input.Key.Tab)
            {
                // With no data context, the key press is ignored.
                if (this.DataContext!=null)
                {
                    (this.DataContext as LinkSearchEntityVM).Find((sender as TextBox).Text);
                }
            }
        }
    }


    public class LinkSearchEntityVSample
    {
       
        public string ItemName
        {
            // The empty setter ignores writes, so a read always returns the constant.
            get { return "Customer"; } set { }

        }
        public string CollectionName
        {
            get { return "Customers"; } set { }
        }
    }
}
