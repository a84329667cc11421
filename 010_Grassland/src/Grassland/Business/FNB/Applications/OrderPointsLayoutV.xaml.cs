/*
 * Exposes the order point layout screen through IOrderPointLayout by forwarding each call to the
 * OrderPointsLayoutVM in DataContext and relaying that view model's selection event to the view's
 * own subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using ObsaLin.Applications.Retail;

namespace Grassland.Business.FNB.Applications
{
    public partial class OrderPointsLayoutV : UserControl, IOrderPointLayout
    {
        public OrderPointsLayoutV(OrderPointsLayoutVM vm)
        {
            InitializeComponent();

            this.DataContext = vm;
            // The event is subscribed once on the constructor's view model, while the other
            // members look the view model up from DataContext each time they are called.
            vm.OrderPointSelected += this.vm_OrderPointSelected;
        }

        void vm_OrderPointSelected(IOrderPoint item)
        {
            if (this.OrderPointSelected != null)
            {
                this.OrderPointSelected(item);
            }
        }

        public event Action<IOrderPoint> OrderPointSelected;

        public IOrderPoint RetrieveOrderPoint(int number)
        {
            return (this.DataContext as OrderPointsLayoutVM).RetrieveOrderPoint(number);
        }

        public void Refresh(IOrderPoint orderPoint)
        {
            (this.DataContext as OrderPointsLayoutVM).Refresh(orderPoint);
        }

        public void Save()
        {
            (this.DataContext as OrderPointsLayoutVM).Save();
        }

        public void Close()
        {
            (this.DataContext as OrderPointsLayoutVM).Close();
        }

        public List<IOrderPoint> CurrentOrderPoints
        {
            get
            {
                // A null OrderPoints collection gives an empty list; otherwise OfType drops
                // entries that are not IOrderPoint and ToList builds a new list.
                return (this.DataContext as OrderPointsLayoutVM).OrderPoints == null ? new List<IOrderPoint>() :
                        (this.DataContext as OrderPointsLayoutVM).OrderPoints.OfType<IOrderPoint>().ToList();
            }
        }

        public void CloseOrderPoint(IOrderPoint item)
        {
            (this.DataContext as OrderPointsLayoutVM).CloseOrderPoint(item);
        }
    }
}
