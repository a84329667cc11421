namespace ObsaLin.Applications
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DocumentRecurringV.xaml.
    /// </summary>
    public partial class DocumentRecurringV : UserControl
    {
        public DocumentRecurringV()
        {
            // Loads the layout from DocumentRecurringV.xaml; named elements stay null until this
            // call has returned.
            this.InitializeComponent();
        }
    }
}
