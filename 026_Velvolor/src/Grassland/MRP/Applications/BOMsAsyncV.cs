/*
 * Lists bills of material whose status is Discontinued or Canceled, loaded through the
 * asynchronous collection base, with text search on document number, product item code and product
 * name. Selecting a row shows the bill's contextual tab, and leaving the view removes it again so
 * the tab does not stay behind.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.MRP.Common;
using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using Grassland.Enterprise.Domain;

using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Unity;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Grassland.Foundation;
using System.ComponentModel;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using System.Security.Policy;

using System.Linq.Expressions;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// BOMsAsyncV.xaml 的交互逻辑
    /// </summary>
    public partial class BOMsAsyncV : AsyncCollectionVBase
    {
        public BOMsAsyncV(BOMsAsyncVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }

    public class BOMsAsyncVM : GrasslandAsyncCollectionVM<BillOfMaterial>
    {
        public BOMsAsyncVM(IEventAggregator eventService)
            : base(eventService)
        {
            // Uses the same two statuses that BOMsVM passes to GenerateNot, but here they are
            // passed to Generate.
            query = DocumentStatusQuery.Generate(BillOfMaterialStatus.Discontinued, BillOfMaterialStatus.Canceled);

            // Requests the related Product with each bill, which the product search fields below
            // refer to.
            includes = new string[]{
                "Product"
            };

            // Each pair is a query template and its label. The {0} placeholder takes the typed
            // text, so typing 42 under BOM No would give it.Document.DocumentId LIKE '%42%'.
            this.QueryActions = new List<Tuple<string, string>>()
            {
             new Tuple<string, string>("it.Document.DocumentId LIKE '%{0}%'", "BOM No"),
                new Tuple<string, string>("it.Product.ItemCode LIKE '%{0}%'", "Product Item Code"),
                new Tuple<string, string>("it.Product.Name LIKE '%{0}%'", "Product Name")
            };
        }

        protected override void SelectItem(BillOfMaterial item)
        {
            base.SelectItem(item);
            // Base selection runs even for null, but the tab is requested only for a real item,
            // keyed by its Id.
            if (item!=null) 
            {
                UriQuery query = new UriQuery();
                query.Add("id", item.Id.ToString());
                NavigationService.RequestContextualMenu(typeof(BOMTabV), query);
            }
        }

        public override void OnNavigatedFrom(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            NavigationService.RemoveContextualMenu(typeof(BOMTabV));
        }

        public override Type ItemDetailView
        {
            get { return typeof(BOMV); }
        }
    }
}
