/*
 * Form extension control titled "Testing Form" that binds its injected view model. The SetModel,
 * SavingModel and ModelSaved hooks accept a model of any type and do nothing with it.
 */
using Grassland.Applications;
using System.Windows;
using System.Windows.Controls;

namespace GarbeZo.Applications
{
    public partial class TestExtension : UserControl, IFormExtension
    {
        public TestExtension(TestExtensionVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }

        public void ModelSaved<T>(T model)
        {
        }

        public void SavingModel<T>(T model)
        {
        }

        public void SetModel<T>(T model)
        {
        }

        public string ViewName
        {
            get
            {
                return "Testing Form";
            }
        }
    }
}
