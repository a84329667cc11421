/*
 * Code-behind for a user control whose look comes wholly from XAML; the constructor only loads it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Infrastructure
{
    public partial class CircularProgressBar : UserControl
    {
        static CircularProgressBar()
        {
        }

        public CircularProgressBar()
        {
            this.InitializeComponent();
        }
    }
}
