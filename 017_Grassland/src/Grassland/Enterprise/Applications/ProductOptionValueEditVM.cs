/*
 * Wraps one domain option value for editing. The name and sort order are copied in at construction
 * and written back onto the same domain object each time Model is read. No starts equal to
 * SortOrder and serves as the displayed number, which the parent keeps in step with SortOrder.
 */
using Grassland.Declarative;
using Microsoft.Practices.Prism.ViewModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Grassland.Enterprise.Applications
{
    [AutoNotifyPropertyChanged]
    public class ProductOptionValueEditVM : NotificationObject
    {
        Domain.ProductOptionValue model;

        public ProductOptionValueEditVM(Domain.ProductOptionValue model)
        {
            this.model = model;
            OptionValueName = model.Name;
            SortOrder = model.SortOrder;
            No = model.SortOrder;
        }

        /// <summary>
        /// Wraps a fresh domain value, so model is never null.
        /// </summary>
        public ProductOptionValueEditVM() : this(new Domain.ProductOptionValue()) { }

        public Domain.ProductOptionValue Model
        {
            get
            {
                // Write-back happens on read, so the domain object lags behind the editor until
                // something reads Model.
                model.Name = OptionValueName;
                model.SortOrder = SortOrder;
                return model;
            }
            set
            {
                model = value;
            }
        }

        public int No { get; set; }

        [Display(Description = "Option Name")]
        public string OptionValueName { get; set; }

        public int SortOrder { get; set; }

        /// <summary>
        /// See <see cref="INotifyPropertyChanged.PropertyChanged" /> event. 
        /// </summary>
        /// <param name="propertyName"> 属性名 </param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            base.RaisePropertyChanged(propertyName);
        }
    }
}
