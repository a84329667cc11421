/*
 * View model for showing one credit note. Configuration flags are read once when the view model is
 * built. On navigation to the view, it reorders the loaded model's lines and gives the summary
 * panel the model's currency and totals. It then shows a contextual action menu for this credit
 * note, and navigating away removes that menu again.
 */
using ObsaLin.Common;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using GarbeZo.Common;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System.Linq;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    using Grassland.Domain;
    public class CreditNoteVM : CRMDocumentViewVM<CreditNote>
    {
        #region Constructors
        public CreditNoteVM(Grassland.Enterprise.Applications.SummaryVM summary, IConfigurationManager configurationManager)
        {
            // Names CreditNoteLines as a related collection; OnNavigatedTo reads and reorders that
            // collection.
            this.includes = new[] { "CreditNoteLines" };

            Summary = summary;
            // Flags are read only here, so configuration changed after construction is not seen by
            // this instance.
            EnableSalesPerson = configurationManager.Set<CRMConfiguration>().Get(x => x.SalesPerson.Enable);
            this.MultiLocation = configurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.MultipleLocation);
            this.SerialInDescription = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.RecordSerialInDescription);
            this.EnableAttachment = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Attachment.Enable);
            this.EnableNote = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Note.Enable);
            this.EnableTaxCode = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.EnableTaxCode);
        }
        #endregion

        #region Properties
        public Grassland.Enterprise.Applications.SummaryVM Summary { get; set; }
        public bool EnableSalesPerson { get; set; }
        #endregion

        #region Commands
        DelegateCommand<int?> viewCommand;
        public ICommand ViewCommand
        {
            // Created on first access, and the same command instance is returned after that.
            get { return viewCommand ?? (viewCommand = new DelegateCommand<int?>(View)); }
        }

        /// <summary>
        /// A null id is ignored; otherwise it navigates to the product edit view with the id as a
        /// query value, e.g. 42 gives id=42.
        /// </summary>
        void View(int? item)
        {
            if (item != null)
            {
                var parameter = new UriQuery();
                parameter.Add("id", item.Value.ToString());
                NavigationService.RequestNavigateAction(typeof(Grassland.Enterprise.Applications.ProductEditV), parameter);
            }
        }
        #endregion

        #region Dependency Objects
        /// <summary>
        /// Filled by Unity property injection; OnNavigatedTo uses it to look up the foreign
        /// currency by id.
        /// </summary>
        [Dependency]
        public IServiceBase<Currency> Currencies { get; set; }
        #endregion

        public bool MultiLocation { get; set; }

        public bool SerialInDescription { get; set; }

        public bool EnableAttachment { get; set; }

        public bool EnableNote { get; set; }
        public bool EnableTaxCode { get; set; }

        #region Public Methods
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // With no model loaded, the summary and the contextual menu are left untouched.
            if (Model != null)
            {

                // Replaces the collection with one sorted by Order, so lines with Order 3, 1, 2
                // appear as 1, 2, 3.
                Model.CreditNoteLines = new TrackableCollection<CreditNoteLine>(Model.CreditNoteLines.OrderBy(x => x.Order));

                // Must run before the next line, which reads ForeignCurrencyId from
                // Summary.Currency.
                Summary.Currency = Model.Currency;
                Summary.SetCurrency(Currencies.GetItem(Summary.Currency.ForeignCurrencyId.ToString()));
                Summary.ShowSummary(Model.Summary);

                var parameter = new UriQuery();
                parameter.Add("id", Model.Id.ToString());
                // The menu is keyed by this credit note's id so that its actions apply to it.
                NavigationService.RequestContextualMenu(typeof(CreditNoteActionV), parameter);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // Undoes the RequestContextualMenu call from OnNavigatedTo.
            NavigationService.RemoveContextualMenu(typeof(CreditNoteActionV));
        }
        #endregion
    }
}
