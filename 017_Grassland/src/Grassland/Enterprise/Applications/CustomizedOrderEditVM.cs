/*
 * Adds an editable list of customized orders to a form for an extensible model and stores that
 * list in the model's dynamic data. SetModel loads the stored list into an observable collection,
 * the add and remove commands edit that collection, and SavingModel writes it back and serializes
 * the dynamic data. SetModel has to run first, because the other members rely on the model and the
 * collection it assigns.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.BusinessDomain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Grassland.Enterprise.Applications
{
    [QuickPropertyChanged]
    public class CustomizedOrderEditVM : NotificationObject, IFormExtension
    {
        private IExtensible extensible;
        private DelegateCommand addCommand;
        private DelegateCommand<CustomizedOrder> removeCommand;

        /// <summary>
        /// Nothing needs to happen after the save.
        /// </summary>
        public void ModelSaved<T>(T model)
        {
        }

        public void SavingModel<T>(T model)
        {
            // ToList stores a plain list copy, separate from the observable collection the view
            // binds to.
            GrasslandDynamicHelper.SetProperty(extensible.Dynamic, "CustomizedOrders",this.CustomizedOrders.ToList());
            // Serialize runs after the property is set, so the written data includes the current
            // orders.
            this.extensible.Dynamic.Serialize();
        }

        public void SetModel<T>(T model)
        {
            this.extensible = model as IExtensible;

            // Gives null when no "CustomizedOrders" list is stored, and that case starts with an
            // empty collection.
            var items = GrasslandDynamicHelper.GetProperty<List<CustomizedOrder>>(extensible.Dynamic, "CustomizedOrders");

            if(items!=null)
            {
                this.CustomizedOrders = new ObservableCollection<CustomizedOrder>(items);
            }
            else
            {
                this.CustomizedOrders = new ObservableCollection<CustomizedOrder>();
            }
        }

        public string ViewName
        {
            get
            {
                return "Customized Orders";
            }
        }

        [RaiseChanged()]
        public ObservableCollection<CustomizedOrder> CustomizedOrders { get; set; }

        public virtual void OnPropertyChanged(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }

        public ICommand AddCommand
        {
            get
            {
                // Creates the command on first access and returns the same instance after that.
                return addCommand ?? (addCommand = new DelegateCommand(this.add));
            }
        }

        private void add()
        {
            this.CustomizedOrders.Add(new CustomizedOrder());
        }

        public ICommand RemoveCommand
        {
            get
            {
                return removeCommand ?? (removeCommand = new DelegateCommand<CustomizedOrder>(this.remove));
            }
        }

        private void remove(CustomizedOrder order)
        {
            // Removes only an order that is in the collection; an order that is not there, or
            // null, leaves it unchanged.
            if(this.CustomizedOrders.Contains(order))
            {
                this.CustomizedOrders.Remove(order);
            }
        }
    }
}
