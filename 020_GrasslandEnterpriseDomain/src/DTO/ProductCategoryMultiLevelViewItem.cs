/*
 * Holds one node of a product category tree, with Children nesting nodes of the same type. Only
 * Show raises PropertyChanged when set.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Grassland.Enterprise.Domain.DTO
{
    public class ProductCategoryMultiLevelViewItem:Grassland.Foundation.GrasslandEntity,Grassland.Foundation.IId,INotifyPropertyChanged
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public List<ProductCategoryMultiLevelViewItem> Children { get; set; }

        public int? ParentId { get; set; }

        bool show;

        public bool Show {
            get
            {
                return show;
            }
            set
            {
                show = value;
                // The name is passed as a literal string, so renaming Show without changing this
                // string breaks bindings that listen for it.
                OnPropertyChanged("Show");
            }
        }

       
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, and nothing is raised.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
