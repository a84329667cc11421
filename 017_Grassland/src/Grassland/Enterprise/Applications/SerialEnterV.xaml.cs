/*
 * Code-behind for a serial-number entry control. It moves keyboard focus to the serial text box
 * each time the option window becomes visible. On key-up of Return in a text box, it calls
 * EnterSerial on the SerialEnterVM data context.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// SerialEnterV.xaml 的交互逻辑
    /// </summary>
    public partial class SerialEnterV : UserControl
    {
        public SerialEnterV()
        {
            InitializeComponent();
            optionWindow.IsVisibleChanged += optionWindow_IsVisibleChanged;
        }

        void optionWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hiding the window needs no focus change.
            if (!(bool)e.NewValue)
            {
                return;
            }
            // Focus is deferred to ContextIdle so that it runs after the dispatcher has finished
            // higher-priority layout and rendering work for the newly shown window.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new Action(()=>txtSerialEnter.Focus()));
        }

        private void TextBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                (this.DataContext as SerialEnterVM).EnterSerial();
            }
        }
    }
}
