/*
 * Window for the drawing tool. It binds to the view model it is given and, once loaded, asks that
 * model to read the main window's current content size.
 */
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Development
{
    /// <summary>
    /// Interaction logic for DrawScreenToolV.xaml
    /// </summary>
    public partial class DrawScreenToolV : Window
    {
        public DrawScreenToolV(DrawScreenToolVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;

            this.Loaded += DrawScreenToolV_Loaded;
        }

        void DrawScreenToolV_Loaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as DrawScreenToolVM).FetchSize();
        }
    }
}
