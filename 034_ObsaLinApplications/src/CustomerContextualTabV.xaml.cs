using System.Windows;
using System.Windows.Controls;
using Velvolor.Declarative;
using Velvolor.Applications;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.ViewModel;
using Velvolor.Infrastructure;
using Velvolor.Enterprise.Domain;

namespace ObsaLin.Applications
{
    /// <summary>
    /// CustomerContextualTabV.xaml 的交互逻辑
    /// </summary>
    public partial class CustomerContextualTabV 

    {
        /// <summary>
        /// Contextual ribbon tab for customers; it only builds its XAML.
        /// </summary>
        public CustomerContextualTabV()
        {
            InitializeComponent();
        }
    }
}
