namespace ObsaLin.Applications
{
    using System.Windows.Controls;

    /// <summary>
    /// Represents view for generic report generator form.
    /// </summary>
    public partial class GenericReportGeneratorV : UserControl
    {
        /// <summary>
        /// Initalizes a new instance of the <see cref="GenericReportGeneratorV"/> class.
        /// </summary>
        /// <param name="vm">Represents the view model.</param>
        public GenericReportGeneratorV(GenericReportGeneratorVM vm)
        {
            // The view model is supplied by the container and becomes the binding source.
            this.InitializeComponent();
            this.DataContext = vm;
        }
    }
}
