/*
 * Code-behind for the create-gateway form; it receives its view model through the constructor and
 * sets it as the data context.
 */
using System.Windows;
using System.Windows.Controls;

namespace FileOrganizer.Applications
{
    /// <summary>
    /// Interaction logic for CreateGatewayV.xaml
    /// </summary>
    public partial class CreateGatewayV : UserControl
    {
        public CreateGatewayV(CreateGatewayVM vm)
        {
            InitializeComponent();

            this.DataContext = vm;
        }
    }
}
