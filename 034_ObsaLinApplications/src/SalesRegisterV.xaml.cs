/*
 * Hosts the sales register view, binding it to its view model at run time and scrolling the
 * product list to whichever item the view model reports as selected.
 */
using System.Windows;
using System.Windows.Controls;
using Grassland.Enterprise.Applications;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for SalesRegisterV.xaml
    /// </summary>
    public partial class SalesRegisterV : UserControl
    {
        public SalesRegisterV(SalesRegisterVM vm)
        {
            InitializeComponent();
            // Skipped in the designer, so neither the DataContext nor the selection handler is
            // wired up there.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                DataContext = vm;
                vm.ItemSelectionChanged += vm_ItemSelectionChanged;
            }
        }

        private void vm_ItemSelectionChanged(ItemSelectionVM item)
        {
            var listBox = productList.ListBox;
            // Brings the reported item into view inside the ListBox exposed by productList.
            listBox.ScrollIntoView(item);
        }

        private void exitBtn_Click(object sender, RoutedEventArgs e)
        {

        }

    }





}
