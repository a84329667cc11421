/*
 * Code-behind for the Android setup view; it only loads the XAML markup and sets no data context
 * of its own.
 */
using Grassland.Infrastructure;
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// AndroidSetupV.xaml 的交互逻辑
    /// </summary>
    public partial class AndroidSetupV : UserControl
    {
        public AndroidSetupV()
        {
            InitializeComponent();
        }
    }
}
