/*
 * Form extension titled "Test 123", a different title from the control's. Its three generic model
 * hooks are empty, so the model passes through them unchanged.
 */
using Grassland.Applications;
using System.Windows;

namespace GarbeZo.Applications
{
    public class TestExtensionVM : IFormExtension
    {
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
                return "Test 123";
            }
        }
    }
}
