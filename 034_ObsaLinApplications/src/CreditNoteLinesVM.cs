/*
 * Edits a credit note's lines by wrapping each one in a line view model and keeping the model's
 * collection and the observable collection in step. Setting Model rebuilds the wrappers in Order
 * sequence and links each one back to this object. It also flags serial-tracked products and, when
 * automatic price protection is on and the note has a customer, runs price protection on every
 * product line. Totals go through the shared summary on removal, on AddLine and when the tax table
 * changes. Other commands open price history, the product list pane or serial entry for a line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Infrastructure;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Microsoft.Practices.Prism.Events;
using Grassland.Enterprise.Applications;
using Grassland.Foundation;
using Grassland.Enterprise.Common;
using Grassland.Applications;
using Grassland.Infrastructure.Navigation;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Grassland.Declarative;
using ObsaLin.Common;
using GarbeZo.Common;

namespace ObsaLin.Applications
{
    [AutoCommands]
    public class CreditNoteLinesVM : NotificationObject
    {
        /// <summary>
        /// Stays null until Model is set, and UpdateTotal returns early in that case.
        /// </summary>
        CreditNote model;
        BackgroundWorker linkWorker = new BackgroundWorker();

        [Dependency]
        public IServiceBase<Product> Products { get; set; }
        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }
        [Dependency]
        public IServiceBase<Customer> Customers { get; set; }
        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }
        [Dependency]
        public IServiceBase<PriceProtectionItem> PriceProtectionItems { get; set; }
        public bool SerialInDescription { get; set; }

        public CreditNote Model
        {
            get { return model; }
            set
            {
                model = value;
                // Replaces the whole collection rather than refilling it, so bindings are told
                // through the CreditNoteLines setter.
                CreditNoteLines = new ObservableCollection<CreditNoteLineVM>(model.CreditNoteLines.Select(x => new CreditNoteLineVM(x)).OrderBy(x => x.Model.Order));
                // Gives every wrapper a back-reference to this object.
                CreditNoteLines.ToList().ForEach(x => x.LinesVM = this);
                // Only lines with a product are looked up, one service call per line, so Products
                // must already be injected when Model is set.
                CreditNoteLines.Where(x => x.Model.ProductId.HasValue).ToList().ForEach(x =>
                {
                    var product = Products.GetItemById(x.Model.ProductId.Value);
                    // HasFlag also matches products whose type combines SerialTracking with other
                    // flags.
                    if (product.Type.HasFlag(ProductType.SerialTracking))
                    {
                        x.SerialTracking = true;
                        x.RefreshSerialRequirement();
                    }
                    if (AutoPriceProtection)
                    {
                        // Checked for each line, which has effect only when the note already has a
                        // customer at the time Model is set.
                        if (Model.CustomerId.HasValue)
                        {
                            x.AutoPriceProtectProcess(product.Id);
                        }
                    }
                });
                // The summary's currency follows the note being loaded.
                Summary.Currency = model.Currency;
                RaisePropertyChanged(() => this.Model);
            }
        }

        public Grassland.Enterprise.Applications.SummaryVM Summary { get; set; }

        public ObservableCollection<CreditNoteLineVM> CreditNoteLines
        {
            get { return creditNoteLines; }
            set { creditNoteLines = value; RaisePropertyChanged(() => this.CreditNoteLines); }
        }

        private ObservableCollection<CreditNoteLineVM> creditNoteLines;

        public CreditNoteLineVM SelectedLine { get; set; }

        public bool AutoPriceProtection { get; set; }

        public bool EnableTaxCode { get; set; }

        public CreditNoteLinesVM(IEventAggregator eventService, Grassland.Enterprise.Applications.SummaryVM summaryVM, IConfigurationManager configurationManager)
        {
            Summary = summaryVM;
            // Without a tax table selection the summary gets neither the change handler nor a
            // default table.
            if (Summary.TaxTableSelection != null)
            {
                Summary.TaxTableSelection.TaxTableChanged += TaxTableSelection_TaxTableChanged;
                var defaultTable = configurationManager.Set<TaxChargeDiscountConfiguration>().Get(x => x.DefaultTables.CreditNoteSummaryTable);
                if (!string.IsNullOrEmpty(defaultTable))
                {
                    // Matches the configured name exactly. If no table matches, the current
                    // selection stays. SingleOrDefault throws if two tables share the name.
                    var table = Summary.TaxTableSelection.TaxTableList.SingleOrDefault(x => x.Name == defaultTable);
                    if (table != null)
                        Summary.TaxTableSelection.SelectedTaxTable = table;
                }
            }
            // These flags are read once here, so later configuration changes are not seen by this
            // instance.
            AutoPriceProtection = configurationManager.Set<CRMConfiguration>().Get(x => x.Pricing.AutoPriceProtection);
            SerialInDescription = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.RecordSerialInDescription);
            EnableTaxCode = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.EnableTaxCode);
        }

        void TaxTableSelection_TaxTableChanged(TaxTable obj)
        {
            UpdateTotal();
        }

        DelegateCommand addCommand;
        public ICommand AddCommand
        {
            get { return addCommand ?? (addCommand = new DelegateCommand(Add, CanAdd)); }
        }
        public void Add()
        {
            var line = new CreditNoteLine() { No = Model.CreditNoteLines.Count(x => x.No.HasValue) + 1 };
            // Unlike AddLine, this does not recalculate totals.
            Model.CreditNoteLines.Add(line);
            var lineVM = new CreditNoteLineVM(line);
            lineVM.LinesVM = this;
            CreditNoteLines.Add(lineVM);
        }
        private bool CanAdd()
        {
            return true;
        }

        DelegateCommand addExtraCommand;
        public ICommand AddExtraCommand
        {
            get { return addExtraCommand ?? (addExtraCommand = new DelegateCommand(AddExtra, CanAddExtra)); }
        }
        private void AddExtra()
        {
            // An extra line gets no No, so it is left out of numbering here and out of renumbering
            // in Remove.
            var line = new CreditNoteLine();
            Model.CreditNoteLines.Add(line);
            var lineVM = new CreditNoteLineVM(line);
            lineVM.LinesVM = this;
            CreditNoteLines.Add(lineVM);
        }
        private bool CanAddExtra()
        {
            return true;
        }

        DelegateCommand<CreditNoteLineVM> removeCommand;
        public ICommand RemoveCommand
        {
            get { return removeCommand ?? (removeCommand = new DelegateCommand<CreditNoteLineVM>(Remove, CanRemove)); }
        }
        private void Remove(CreditNoteLineVM item)
        {
            CreditNoteLines.Remove(item);
            Model.CreditNoteLines.Remove(item.Model);
            var numberedLines = CreditNoteLines.Select(x => x.Model).Where(x => x.No.HasValue).ToList();
            numberedLines.ForEach(x => x.No = numberedLines.IndexOf(x) + 1);
            UpdateTotal();
        }

        [AutoCommand]
        private void removeMultiple(System.Collections.IList item)
        {
            if (item == null) return;
            var items = item.OfType<CreditNoteLineVM>().ToList();
            items.ForEach(x => Remove(x));
        }

        private bool CanRemove(CreditNoteLineVM item)
        {
            // A null parameter disables the command.
            return item != null;
        }

        DelegateCommand<CreditNoteLineVM> viewHistoryCommand;
        public ICommand ViewHistoryCommand
        {
            get { return viewHistoryCommand ?? (viewHistoryCommand = new DelegateCommand<CreditNoteLineVM>(viewHistory)); }
        }
        void viewHistory(CreditNoteLineVM creditNoteLineVM)
        {
            // Price history needs both a customer and a product. Otherwise the command does
            // nothing.
            if(Model.CustomerId.HasValue && creditNoteLineVM.Model.ProductId.HasValue)
            {
                var query = new UriQuery();
                query.Add("id", creditNoteLineVM.Model.ProductId.ToString());
                query.Add("customerId", Model.CustomerId.Value.ToString());
                NavigationService.RequestNavigateAction(typeof(PriceHistoryV), query);
            }
        }

        DelegateCommand showListCommand;
        public ICommand ShowListCommand
        {
            get { return showListCommand ?? (showListCommand = new DelegateCommand(ShowList)); }
        }
        void ShowList()
        {
            var param = new UriQuery();
            param.Add("release", "no");
            // Splits the panes before opening the product list. It then sets HideProductList,
            // which turns ShowProductList off while the list is visible.
            NavigationService.ArrangeView(PaneView.Combine);
            NavigationService.RequestNavigateData(typeof(ProductListV), DisplayMode.View, param);
            HideProductList = true;
        }

        /// <summary>
        /// Has no setter of its own. The HideProductList setter raises its change notice.
        /// </summary>
        public bool ShowProductList
        {
            get { return !hideProductList; }
        }

        DelegateCommand hideListCommand;
        public ICommand HideListCommand
        {
            get { return hideListCommand ?? (hideListCommand = new DelegateCommand(HideList)); }
        }
        private void HideList()
        {
            // Returns to the single-pane layout and shows the button that opens the list again.
            NavigationService.ArrangeView(PaneView.MaxUp);
            HideProductList = false;
        }

        bool hideProductList = false;
        public bool HideProductList
        {
            get { return hideProductList; }
            // Both names are raised because ShowProductList is derived from the same field.
            set { hideProductList = value; RaisePropertyChanged(() => this.ShowProductList); RaisePropertyChanged(() => this.HideProductList); }
        }

        /// <summary>
        /// Unlike Add, this assigns no No, updates totals and returns the new wrapper to the
        /// caller.
        /// </summary>
        internal CreditNoteLineVM AddLine(CreditNoteLine line)
        {
            Model.CreditNoteLines.Add(line);
            var lineVM = new CreditNoteLineVM(line);
            lineVM.LinesVM = this;
            CreditNoteLines.Add(lineVM);
            UpdateTotal();
            return lineVM;
        }
        
        public void UpdateTotal()
        {
            if (Model == null) return;
            // Totals are computed from the model's lines, not from the wrapper collection.
            Summary.UpdateSummary(Model.CreditNoteLines.ToList());
        }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }
        [Dependency]
        public SerialEnterVM SerialEnter { get; set; }

        DelegateCommand<CreditNoteLineVM> enterSerialCommand;
        public ICommand EnterSerialCommand
        {
            get { return enterSerialCommand ?? (enterSerialCommand = new DelegateCommand<CreditNoteLineVM>(enterSerial)); }
        }

        public bool MultiStore
        {
            get
            {
                // Read from configuration on every access, so it is not cached like the
                // constructor's flags.
                return ConfigurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.MultipleLocation);
            }
        }
        
        private void enterSerial(CreditNoteLineVM item)
        {
            // Nothing happens if no serial entry view model was injected. The panel is shown
            // before the selected line is handed to it.
            if (SerialEnter != null)
            {
                SerialEnter.ShowSerialEnter = true;
                SerialEnter.SetModel(item);
            }
        }
    }
}
