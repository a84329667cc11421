namespace ObsaLin.Applications {
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DocumentNoteEditV.xaml.
    /// </summary>
    public partial class DocumentNoteEditV : UserControl {
        /// <summary>
        /// InitializeComponent must run first in the constructor so the XAML-declared controls
        /// exist before anything touches them.
        /// </summary>
        public DocumentNoteEditV() {
            this.InitializeComponent();
        }
    }
}
