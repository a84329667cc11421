/*
 * Code-behind for a WPF user control whose constructor only builds the layout declared in its
 * paired XAML.
 */
using FileOrganizer.Common;
using MaterialDesignThemes.Wpf;
using System.Windows;
using System.Windows.Controls;

namespace FileOrganizer
{
    /// <summary>
    /// Interaction logic for AccessCodeDialog.xaml
    /// </summary>
    public partial class AccessCodeDialog : UserControl
    {
        public AccessCodeDialog()
        {
            // This must run before any element named in the XAML is accessed, since it is what
            // creates them.
            InitializeComponent();
        }
    }
}
