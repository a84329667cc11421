/*
 * Lists indirect material issue notes whose status is Processed or Canceled, through the
 * asynchronous collection base, searchable by document number. Selecting a note shows its
 * contextual tab with the note's Id, leaving the view removes that tab, and IMINV is the detail
 * view for an item.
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
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using System.Security.Policy;

using System.Linq.Expressions;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// IMINsAsyncV.xaml 的交互逻辑
    /// </summary>
    public partial class IMINsAsyncV : AsyncCollectionVBase
    {
        public IMINsAsyncV(IMINsAsyncVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }

    public class IMINsAsyncVM : GrasslandAsyncCollectionVM<IndirectMaterialIssueNote>
    {
        public IMINsAsyncVM(IEventAggregator eventService)
            : base(eventService)
        {
            // Unlike the bill lists, no includes are set here, so only the note itself is
            // requested.
            query = DocumentStatusQuery.Generate(IndirectMaterialIssueNoteStatus.Processed, IndirectMaterialIssueNoteStatus.Canceled);
            // A single search field. The {0} placeholder takes the typed text, so typing 7 would
            // give it.Document.DocumentId LIKE '%7%'.
            this.QueryActions = new List<Tuple<string, string>>()
            {
                new Tuple<string, string>("it.Document.DocumentId LIKE '%{0}%'", "BOM No")
            };
        }

        protected override void SelectItem(IndirectMaterialIssueNote item)
        {
            // Base selection handling runs first, even for null, before the tab request.
            base.SelectItem(item);
            if (item != null)
            {
                UriQuery query = new UriQuery();
                query.Add("id", item.Id.ToString());
                NavigationService.RequestContextualMenu(typeof(IMINTabV), query);
            }
        }

        public override void OnNavigatedFrom(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            NavigationService.RemoveContextualMenu(typeof(IMINTabV));
        }

        public override Type ItemDetailView
        {
            get { return typeof(IMINV); }
        }
    }
}
