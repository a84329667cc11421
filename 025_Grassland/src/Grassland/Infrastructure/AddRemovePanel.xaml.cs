/*
 * Code-behind for a panel of list actions that is given a DataGrid and told which actions to
 * offer. Target and the four Allow flags are dependency properties, so they can be set or bound
 * from markup; their CLR wrappers only forward to GetValue and SetValue. By default add and delete
 * are allowed, and edit and up/down are not. MultipleDelete is a plain auto property, and
 * SingleDelete is always its negation.
 */
namespace Grassland.Infrastructure
{
    using System.Windows.Controls;
    using System.Windows;    

    public partial class AddRemovePanel : UserControl
    {
        /// <summary>
        /// This has no change notification, so bindings to it or to SingleDelete do not see changes
        /// made after they first read it.
        /// </summary>
        public bool MultipleDelete { get; set; }
        public bool SingleDelete { get { return !MultipleDelete; } }

        public AddRemovePanel()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty TargetProperty = DependencyProperty.Register("Target", typeof(DataGrid), typeof(AddRemovePanel), new UIPropertyMetadata(null));
        public DataGrid Target
        {
            set
            {
                SetValue(TargetProperty, value);
            }

            get
            {
                return (DataGrid)GetValue(TargetProperty);
            }

        }

        /// <summary>
        /// Bindings, styles and markup set dependency properties through SetValue directly, so
        /// logic added to these wrapper setters would not run for bound values.
        /// </summary>
        public static readonly DependencyProperty AllowEditProperty = DependencyProperty.Register("AllowEdit", typeof(bool), typeof(AddRemovePanel), new UIPropertyMetadata(false));
        public bool AllowEdit
        {
            set
            {
                SetValue(AllowEditProperty, value);
            }

            get
            {
                return (bool)GetValue(AllowEditProperty);
            }

        }

        public static readonly DependencyProperty AllowAddProperty = DependencyProperty.Register("AllowAdd", typeof(bool), typeof(AddRemovePanel), new UIPropertyMetadata(true));
        public bool AllowAdd
        {
            set
            {
                SetValue(AllowAddProperty, value);
            }

            get
            {
                return (bool)GetValue(AllowAddProperty);
            }

        }

        public static readonly DependencyProperty AllowDeleteProperty = DependencyProperty.Register("AllowDelete", typeof(bool), typeof(AddRemovePanel), new UIPropertyMetadata(true));
        public bool AllowDelete
        {
            set
            {
                SetValue(AllowDeleteProperty, value);
            }

            get
            {
                return (bool)GetValue(AllowDeleteProperty);
            }

        }

        public static readonly DependencyProperty AllowUpDownProperty = DependencyProperty.Register("AllowUpDown", typeof(bool), typeof(AddRemovePanel), new UIPropertyMetadata(false));
        public bool AllowUpDown
        {
            set
            {
                SetValue(AllowUpDownProperty, value);
            }

            get
            {
                return (bool)GetValue(AllowUpDownProperty);
            }

        }
    }
}
