/*
 * Adds a form extension named "Category Color" that exposes a product category's stored color as a
 * WPF Color. SetModel must run before CategoryColor is read or written, because both dereference
 * the captured category. The save hooks do nothing.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Prism.ViewModel;
using System.Windows.Media;

namespace Grassland.Enterprise.Applications
{
    [QuickPropertyChanged]
    public class CategoryColorVM : NotificationObject, IFormExtension
    {
        private ProductCategory category;
        private Color categoryColor;
        public void ModelSaved<T>(T model)
        {

        }

        public void SavingModel<T>(T model)
        {
        }

        public void SetModel<T>(T model)
        {
            this.category = model as ProductCategory;
        }

        public string ViewName
        {
            get { return "Category Color"; }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }

        public Color CategoryColor
        {
            get 
            {
                // A category with no stored color reads as default(Color), which is transparent
                // black, instead of parsing a missing string.
                if (!this.category.Dynamic.ContainsProperty("CategoryColor"))
                {
                    return default(Color);
                }
                return (Color)ColorConverter.ConvertFromString(this.category.Extension.CategoryColor);
            }
            set 
            {
                // Color.ToString produces a #AARRGGBB string, which ColorConverter parses back in
                // the getter.
                this.category.Extension.CategoryColor = value.ToString();
                RaisePropertyChanged(() => this.CategoryColor);
            }
        }
    }
}
