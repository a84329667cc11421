/*
 * Shows a collection of document-control items in a user control whose data context is a view
 * model from a generic collection base. The view model turns off creating new items, opens one
 * settings edit view for both editing and details, and identifies each item by its Name.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;

using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Foundation;

namespace Grassland
{
    /// <summary>
    /// DocumentSettingsCollectionView.xaml 的交互逻辑
    /// </summary>
    public partial class DocumentSettingsCollectionView : UserControl
    {
        public DocumentSettingsCollectionView(DocumentSettingsCollectionViewModel viewModel)
        {
            InitializeComponent();

            // The injected view model becomes the binding source for the XAML loaded just above.
            this.DataContext = viewModel;
        }
    }

    public class DocumentSettingsCollectionViewModel: GrasslandCollectionVM<Domain.DocumentControl>
    { 
        public DocumentSettingsCollectionViewModel(IEventAggregator eventService):base(eventService)
        {

        }
        /// <summary>
        /// Always false, so this collection never offers creating a new item.
        /// </summary>
        protected override bool CanNew()
        {
            return false;
        }
        public override Type ItemEditView
        {
            get
            {
                return typeof(DocumentSettingEditView);
            }
        }
        /// <summary>
        /// Details reuse the edit view type, so viewing and editing an item share one screen.
        /// </summary>
        public override Type ItemDetailView
        {
            get
            {
                return typeof(DocumentSettingEditView);
            }
        }

        /// <summary>
        /// A null item throws here, since Name is read without a check.
        /// </summary>
        public override string ItemIdentifier(Domain.DocumentControl item)
        {
            return item.Name;
        }
    }
}
