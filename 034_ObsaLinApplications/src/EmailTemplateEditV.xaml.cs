namespace ObsaLin.Applications
{
    using System.Windows.Controls;

    /// <summary>
    /// Represents view for editing email template in the form.
    /// </summary>
    public partial class EmailTemplateEditV : UserControl
    {
        /// <summary>
        /// Initalizes a new instance of the <see cref="EmailTemplateEditV"/> class.
        /// </summary>
        /// <param name="vm">Represents the view model.</param>
        public EmailTemplateEditV(EmailTemplateEditVM vm)
        {
            // The view model is supplied by the container and becomes the binding source.
            this.InitializeComponent();
            this.DataContext = vm;
        }
    }
}
