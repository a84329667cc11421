/*
 * Lists bills of material that are neither Canceled nor Discontinued, held by the non-asynchronous
 * collection base and filtered in memory by document ID, reference ID or product name. Selecting a
 * bill opens its contextual tab with the bill's Id, and leaving the view removes that tab; BOMV is
 * the detail view for an item.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.MRP.Common;
using Grassland.Business;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Unity; 

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// BOMsV.xaml 的交互逻辑
    /// </summary>
    public partial class BOMsV : UserControl
    {
        public BOMsV(BOMsVM vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;
        }
    }

    public class BOMsVM : GrasslandCollectionVM<BillOfMaterial>
    {
        public BOMsVM(IEventAggregator eventService):
            base(eventService)
        {
            // Requests the related Product with each bill, as the asynchronous archive list does.
            includes = new string[] { 
				"Product" 
			};

            query = DocumentStatusQuery.GenerateNot(BillOfMaterialStatus.Canceled, BillOfMaterialStatus.Discontinued);
            // Each entry pairs a predicate over a bill and the typed text with the label shown for
            // it. All three pass true as the third TextFilter argument.
            FilterActions = new List<Tuple<Func<BillOfMaterial, string, bool>, string>>()
			{
                new Tuple<Func<BillOfMaterial,string,bool>, string>((x,y) => FilterHelper.TextFilter(x.DocumentId,y,true),"Document ID"),
                new Tuple<Func<BillOfMaterial,string,bool>, string>((x,y) => FilterHelper.TextFilter(x.ReferenceID,y,true),"Reference ID"),
                new Tuple<Func<BillOfMaterial,string,bool>, string>((x,y) => FilterHelper.TextFilter(x.ProductName,y,true),"Product Name")
            };
	    }

        protected override void SelectItem(BillOfMaterial item)
        {
            // Unlike the asynchronous list, base.SelectItem is not called here; only the
            // contextual tab is requested.
            if (item != null)
            {
                UriQuery query = new UriQuery();
                query.Add("id", item.Id.ToString());
                NavigationService.RequestContextualMenu(typeof(BOMTabV), query);
            }
        }

        public override void OnNavigatedFrom(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // Removing the tab on leaving keeps it from staying on the ribbon after the list is
            // gone.
            NavigationService.RemoveContextualMenu(typeof(BOMTabV));
        }

        public override Type ItemDetailView
        {
            get { return typeof(BOMV); }
        }
    }
}
