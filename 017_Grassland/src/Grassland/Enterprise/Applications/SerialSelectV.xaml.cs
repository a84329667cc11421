/*
 * Code-behind for the serial selection view. When the option window becomes visible, it moves
 * keyboard focus to the serial text box. When Enter is released in a text box, it hands the typed
 * serial to the view model's SelectSerial.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// SerialSelectV.xaml 的交互逻辑
    /// </summary>
    public partial class SerialSelectV : UserControl
    {
        public SerialSelectV()
        {
            InitializeComponent();
            
            this.optionWindow.IsVisibleChanged += new DependencyPropertyChangedEventHandler(optionWindow_IsVisibleChanged);
        }

        private void optionWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // prevent while close
            if (!(bool)e.NewValue)
                return;
            // Focus is queued at ContextIdle priority so it runs after the dispatcher has handled
            // the pending layout and input work of showing the window.
            this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new System.Action(() =>
            {
                this.txtSerialEnter.Focus();
            }));
        }

        private void TextBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // This relies on DataContext being a SerialSelectVM.
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                (this.DataContext as SerialSelectVM).SelectSerial();
            }
        }
    }
}
