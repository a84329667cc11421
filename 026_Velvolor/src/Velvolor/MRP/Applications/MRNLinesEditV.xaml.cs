namespace Velvolor.MRP.Applications
{
    using Velvolor;
    using ObsaLin.Applications;
    using Velvolor.Declarative;
    using Velvolor.Enterprise.Applications;
    using Velvolor.Enterprise.Domain;
    using Velvolor.Foundation;
    using Velvolor.MRP.Applications.I18N;
    using Velvolor.Validation;
    using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
    using Microsoft.Practices.Unity;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// MRNLinesEditV.xaml 的交互逻辑
    /// </summary>
    public partial class MRNLinesEditV : UserControl
    {
        public MRNLinesEditV()
        {
            // Loads the XAML and creates dataGrid; the field is null until this call, so it must
            // stay first.
            InitializeComponent();
        }
    }
}
