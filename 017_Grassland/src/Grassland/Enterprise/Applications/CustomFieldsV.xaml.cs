/*
 * Shows one label and one editor for each custom field name of a CustomFieldsVM. It rebuilds them
 * whenever the data context changes or the view model raises FieldsUpdated. Updates are posted to
 * the UI synchronization context captured at construction, so the grid is only touched on that
 * thread.
 */
using Grassland.Dynamics.Controls;
using Grassland.Infrastructure;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Threading;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// Interaction logic for CustomFieldsV.xaml
    /// </summary>
    public partial class CustomFieldsV : UserControl
    {
        private SynchronizationContext uiContext;

        public CustomFieldsV()
        {
            InitializeComponent();
            this.DataContextChanged += CustomFieldsV_DataContextChanged;
            // Captured here, so the control must be created on the UI thread for the later Post
            // calls to reach it.
            this.uiContext = SynchronizationContext.Current;
        }

        private void CustomFieldsV_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vm = this.DataContext as CustomFieldsVM;
            if (vm != null)
            {
                // Removing before adding keeps a single handler when the same view model is set
                // again.
                vm.FieldsUpdated -= CustomFieldsV_FieldsUpdated;
                vm.FieldsUpdated += CustomFieldsV_FieldsUpdated;
                refreshFields();
            }
        }

        private void CustomFieldsV_FieldsUpdated(List<string> obj)
        {
            // The event may come from another thread. The list argument is ignored and the fields
            // are re-read from the view model.
            this.uiContext.Post(o => 
            {
                refreshFields();
            }, null);
        }



        private void refreshFields()
        {
            this.respGrid.Children.Clear();
            if ((this.DataContext as CustomFieldsVM).Fields != null)
            {
                (this.DataContext as CustomFieldsVM).Fields.ForEach(x =>
                {
                    this.respGrid.Children.Add(new Dynamics.Controls.Label() { For = x });
                    this.respGrid.Children.Add(new Dynamics.Controls.AutoField() { For = x });
                });
            }
        }

    }
}
