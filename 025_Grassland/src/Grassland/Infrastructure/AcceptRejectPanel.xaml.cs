/*
 * Code-behind for a panel whose save button and progress area start hidden. Two boolean properties
 * show or hide them; each setter stores the flag and switches the matching element's Visibility at
 * once.
 */
using System.Windows.Controls;

namespace Grassland.Infrastructure
{
    /// <summary>
    /// Interaction logic for AcceptRejectPanel.xaml
    /// </summary>
    public partial class AcceptRejectPanel : UserControl
    {
        public AcceptRejectPanel()
        {
            InitializeComponent();
            // Hidden, unlike Collapsed, keeps the space of both elements reserved, so showing them
            // later does not shift the panel's layout.
            this.progressPanel.Visibility = System.Windows.Visibility.Hidden;
            btnSave.Visibility = System.Windows.Visibility.Hidden;
        }

        bool showSave;

        public bool ShowSave
        {
            get { return showSave; }
            set
            {
                showSave = value;
                if (showSave)
                    btnSave.Visibility = System.Windows.Visibility.Visible;
                else
                    btnSave.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        bool showProgress;

        public bool ShowProgress
        {
            get { return showProgress; }
            set
            {
                showProgress = value;
                if (showProgress)
                    this.progressPanel.Visibility = System.Windows.Visibility.Visible;
                else
                    this.progressPanel.Visibility = System.Windows.Visibility.Hidden;
            }
        }
    }
}
