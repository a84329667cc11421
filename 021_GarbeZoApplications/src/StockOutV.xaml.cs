/*
 * Code-behind for the stock-out form, which takes typed or scanned stock ids. Pressing Return in
 * the id text box hands its text to the view model, which looks the stock up and adds it to the
 * list. A key handler moves focus to the stock id box. A one-second timer, once started, stops
 * itself and clears the pending barcode and the timerOff flag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Grassland.Infrastructure.Interaction;
using System.Windows.Input;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Unity;
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using GarbeZo.Services;
using Grassland.Domain;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace GarbeZo.Applications
{
    /// <summary>
    /// StockOutV.xaml 的交互逻辑
    /// </summary>
    public partial class StockOutV : UserControl
    {
        [Dependency]
        public Grassland.Infrastructure.Navigation.GrasslandNavigationService NavigationService { get; set; }
        private System.Timers.Timer timer { get; set; }
        private bool timerOff { get; set; }
        private string pendingBarCode { get; set; }
        public StockOutV(StockOutVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
            timer = new System.Timers.Timer();
            timer.Elapsed += timer_Elapsed;
            // Elapsed is raised on a thread-pool thread rather than the UI thread; the handler
            // touches only fields, not controls.
            timer.Interval = 1000;
        
        }

        void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Because it stops first, the timer fires once per Start instead of repeating every
            // second.
            timer.Stop();
            timerOff = false;
            pendingBarCode = string.Empty;
        }

        private void TextBox_PreviewKeyUp_1(object sender, KeyEventArgs e)
        {
            // Key.Return and Key.Enter share one value, so pressing Enter also triggers this.
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                (this.DataContext as StockOutVM).AddingStockRemovingList((sender as System.Windows.Controls.TextBox).Text);
            }

        }

        private void StockGotFocus(object sender, RoutedEventArgs e)
        {
            
        }

        private void stockOutBarcodeScanner(object sender, KeyEventArgs e)
        {
            // Any key event wired here moves focus to the stock id box, so the following
            // keystrokes go there.
            txtStockID.Focus();
        }
    }
}
