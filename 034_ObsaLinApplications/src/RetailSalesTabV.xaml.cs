/*
 * Code-behind and view model for the retail sales ribbon tab, which adds a command to void the
 * current sales bill and declares RetailSalesContextualTabV as its contextual tab.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Grassland.Declarative;
using Grassland.Applications;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.ViewModel;
using System.Windows.Input;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Grassland.Enterprise.Domain;

namespace ObsaLin.Applications
{
    /// <summary>
    /// RetailSalesTabV.xaml 的交互逻辑
    /// </summary>
    [RibbonContextual(typeof(RetailSalesContextualTabV))]
    public partial class RetailSalesTabV 
    {
        public RetailSalesTabV(RetailSalesTabVM vm)
        {
            InitializeComponent();
            DataContext = vm;

        }
    }

    public class RetailSalesTabVM : GrasslandMenuVM<SalesBill> 
    {
        DelegateCommand voidCommand;
        public ICommand VoidCommand
        {
            get { return voidCommand = voidCommand ?? new DelegateCommand(Void, CanVoid); }
        }
        void Void()
        {
            // The status changes before SaveOperation runs, and the refresh event goes out only
            // when SaveOperation returns true.
            Model.Status = SalesBillStatus.Void;
            if (SaveOperation())
            {
                // Publishes with a null payload, so subscribers are not handed a specific bill.
                EventService.GetEvent<RefreshEvent<SalesBill>>().Publish((SalesBill)null);
            }
        }
        bool CanVoid()
        {
            return Model.Status != SalesBillStatus.Void;
        }

    }
}
