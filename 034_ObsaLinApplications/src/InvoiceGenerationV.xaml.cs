namespace ObsaLin.Applications
{
    using System.Windows.Controls;

    /// <summary>
    /// Represents form to for generating recurring source document.
    /// </summary>
    public partial class InvoiceGenerationV : UserControl
    {
        /// <summary>
        /// Initalizes a new instance of the <see cref="InvoiceGenerationV"/> class.
        /// </summary>
        /// <param name="vm">Represents the view model.</param>
        public InvoiceGenerationV(InvoiceGenerationVM vm)
        {
            // The view model is supplied by the container and becomes the binding source.
            this.InitializeComponent();
            this.DataContext = vm;
        }
    }
}
