/*
 * User control that shows the document template list; the constructor loads the XAML layout, then
 * sets the given DocumentTemplatesVM as the data context, so its bindings read from that view
 * model.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Infrastructure;
using Grassland.Services;
using Microsoft.Practices.Prism.Events;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for DocumentTemplatesV.xaml
    /// </summary>
    public partial class DocumentTemplatesV : UserControl
    {
        public DocumentTemplatesV(DocumentTemplatesVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
