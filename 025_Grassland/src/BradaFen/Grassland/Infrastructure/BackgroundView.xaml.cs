namespace BradaFen.Grassland.Infrastructure
{
    /// <summary>
    /// Interaction logic for BackgroundView.xaml
    /// </summary>
    public partial class BackgroundView
    {
        /// <summary>
        /// Empty view with no content of its own; the constructor only loads the XAML.
        /// </summary>
        public BackgroundView()
        {
            InitializeComponent();
        }
    }
}
