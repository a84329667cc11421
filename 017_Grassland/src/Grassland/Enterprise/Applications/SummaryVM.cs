/*
 * Drives a tax-charge summary view. ReportSummaryProcessor builds TaxChargeItem lines from a list
 * of taxables, an optional deposit, a foreign currency id and the user's manual input values, and
 * GrasslandCurrencyProcessor then converts the final total. UpdateSummary caches the taxables and
 * deposit. Later changes to an input value, the rate, the foreign currency or the chosen tax table
 * replay that cache. A TaxTableSelectionVM, when present, swaps the processor's tax charge
 * settings and resets the manual inputs before recomputing. ShowSummary instead displays
 * ready-made items without calling the processor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Grassland.Infrastructure;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;

namespace Grassland.Enterprise.Applications
{
    public class SummaryVM : NotificationObject
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public ReportSummaryProcessor SummaryProcessor { get; set; }

        /// <summary>
        /// Backing field; the setter below moves the ItemPropertyChanged subscription, so only the
        /// current collection's item edits trigger a recompute.
        /// </summary>
        ObservableCollectionEx<SummaryInputVM> userInputs;
        public ObservableCollectionEx<SummaryInputVM> UserInputs
        {
            get { return userInputs; }
            set 
            {
                // Detaching from the old collection keeps items that are no longer shown from
                // recomputing the summary.
                if (this.userInputs != null)
                    this.userInputs.ItemPropertyChanged -= userInputs_ItemPropertyChanged;
                this.userInputs = value; 
                this.userInputs.ItemPropertyChanged += userInputs_ItemPropertyChanged;
                RaisePropertyChanged(() => UserInputs); 
            }
        }

        /// <summary>
        /// Maps each input's variable name to its value, e.g. {"X": 5}, and returns null when there
        /// is no collection. ToDictionary throws if two inputs share a variable name.
        /// </summary>
        Dictionary<string, decimal> getUserInputs()
        {
            if (userInputs != null)
            {
                return userInputs.ToDictionary(x => x.InputVariable, y => y.InputValue);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Recomputes only after UpdateSummary has cached taxables; before that, input edits are
        /// just stored on the items.
        /// </summary>
        void userInputs_ItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (currentTaxables != null && userInputs != null)
            {
                this.UpdateSummary(currentTaxables, deposit, getUserInputs());
            }
        }

        public int? DefaultTaxTable { get; set; }

        public SummaryVM(ReportSummaryProcessor summaryProcessor, IUnityContainer container, IConfigurationManager configurationManager, IRuntimeStorage runtimeStorage)
        {
            // Blocks until a registration task left in runtime storage finishes, then removes it
            // so later instances don't wait for it again.
            var registrationTask = runtimeStorage.GetConfiguration<Task>("RegistrationTask");
            if (registrationTask != null)
            {
                Logger.Write("SummaryVM: wait for registration task", "Performance");
                registrationTask.Wait();
                runtimeStorage.Remove("RegistrationTask");
            }
            this.SummaryProcessor = summaryProcessor;
            // One input row per manual input process; values start at 0, the decimal default.
            UserInputs = new ObservableCollectionEx<SummaryInputVM>(
                summaryProcessor.ManualInputProcesses.Select(x =>
                    new SummaryInputVM()
                    {
                        Description = x.InputDescription,
                        InputVariable = x.InputVariableName
                    })
                );
            // A stored 0 means no default table: 0 becomes null, while 5 stays 5.
            int defaultTaxTable = runtimeStorage.GetConfiguration<int>("DefaultTaxTable");
            DefaultTaxTable = defaultTaxTable == 0 ? (int?)null : defaultTaxTable;

            // The selector is created here only when configuration enables tax table selection;
            // otherwise TaxTableSelection stays null unless SetTaxTable creates one.
            if (configurationManager.Set<EnterpriseConfiguration>().Get(x => x.TaxCharge.EnableTaxTableSelection))
            {
                // Uses the constructor's container argument, because Unity fills the [Dependency]
                // Container property only after construction.
                TaxTableSelection = container.Resolve<TaxTableSelectionVM>();
                TaxTableSelection.TaxTableChanged += TaxTableSelection_TaxTableChanged;
            }
        }

        /// <summary>
        /// A selected table wins; with no selector or no selection, this falls back to
        /// DefaultTaxTable, which may be null.
        /// </summary>
        public int? CurrentTaxTableId
        {
            get
            {
                if (TaxTableSelection != null
                    && TaxTableSelection.SelectedTaxTable != null
                    )
                {
                    return TaxTableSelection.SelectedTaxTable.Id;
                }
                return DefaultTaxTable;
            }
        }

        /// <summary>
        /// Installs a fresh GrasslandTaxChargeProcessor configured from the table's settings, then
        /// rebuilds the input rows, which discards values already entered.
        /// </summary>
        void TaxTableSelection_TaxTableChanged(TaxTable taxTable)
        {
            SummaryProcessor.TaxChargeProcessor = new GrasslandTaxChargeProcessor();
            SummaryProcessor.TaxChargeProcessor.SetSettings(taxTable.Settings);
            UserInputs = new ObservableCollectionEx<SummaryInputVM>(
                SummaryProcessor.ManualInputProcesses.Select(x =>
                    new SummaryInputVM()
                    {
                        Description = x.InputDescription,
                        InputVariable = x.InputVariableName
                    })
                );
            if (currentTaxables != null)
            {
                // No inputs are passed, so UpdateSummary reads the freshly rebuilt rows, all at 0.
                UpdateSummary(currentTaxables, deposit);
            }
        }

        TaxTableSelectionVM taxTableSelection;
        public TaxTableSelectionVM TaxTableSelection
        {
            get { return taxTableSelection; }
            set
            {
                taxTableSelection = value;
                RaisePropertyChanged(() => TaxTableSelection);
            }
        }

        /// <summary>
        /// Setting Currency also raises Rate, because Rate reads through it.
        /// </summary>
        GrasslandCurrency currency;
        public GrasslandCurrency Currency
        {
            get { return currency; }
            set
            {
                currency = value;
                RaisePropertyChanged(() => Currency);
                RaisePropertyChanged(() => Rate);
            }
        }

        /// <summary>
        /// Created on first use and reused afterwards.
        /// </summary>
        GrasslandCurrencyProcessor currencyProcessor;
        public GrasslandCurrencyProcessor CurrencyProcessor
        {
            get
            {
                if (currencyProcessor == null)
                {
                    currencyProcessor = new GrasslandCurrencyProcessor();
                }
                return currencyProcessor;
            }
        }

        List<TaxChargeItem> items;
        public List<TaxChargeItem> Items
        {
            get { return items; }
            set
            {
                items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        CurrencyProcessResult currencyInformation;
        public CurrencyProcessResult CurrencyInformation
        {
            get { return currencyInformation; }
            set
            {
                currencyInformation = value;
                RaisePropertyChanged(() => CurrencyInformation);
            }
        }

        /// <summary>
        /// Cache from the last UpdateSummary, replayed by Rate, SetCurrency, input edits and tax
        /// table changes; null until the first UpdateSummary.
        /// </summary>
        protected List<ITaxable> currentTaxables;
        protected decimal? deposit;
        /// <summary>
        /// Set through SetCurrency; its Id goes to GetSummary, and 0 is sent when none is set.
        /// </summary>
        protected Currency foreignCurrency;

        /// <summary>
        /// Reads and writes go through Currency.Rate; with no Currency, get returns 0 and set only
        /// recomputes.
        /// </summary>
        public decimal Rate
        {
            get
            {
                if (Currency != null)
                {
                    return Currency.Rate;
                }
                return 0;
            }
            set
            {
                if (Currency != null)
                    Currency.Rate = value;
                if (currentTaxables != null)
                {
                    UpdateSummary(currentTaxables, deposit, this.getUserInputs());
                }
                RaisePropertyChanged(() => Rate);
            }
        }

        /// <summary>
        /// Shows externally built items as they are. Clearing TaxTableSelection makes
        /// CurrentTaxTableId fall back to DefaultTaxTable, and the cached taxables are left
        /// unchanged.
        /// </summary>
        public void ShowSummary(List<TaxChargeItem> items)
        {
            this.TaxTableSelection = null;
            this.Items = items;
            // Converts the Total of the last item flagged FinalAmount, counting a null Total as 0;
            // with no such item, it converts 0.
            if (this.Items.Any(x => x.FinalAmount))
            {
                CurrencyInformation = CurrencyProcessor.ProcessCurrency(this.Items.Last(x => x.FinalAmount).Total.GetValueOrDefault(), this.Currency, foreignCurrency);
            }
            else
            {
                CurrencyInformation = CurrencyProcessor.ProcessCurrency(0, this.Currency, foreignCurrency);
            }
        }

        /// <summary>
        /// Explicit inputs win; otherwise the current input rows are used. The taxables are copied
        /// into a list and cached with the deposit so later changes can recompute without the
        /// caller.
        /// </summary>
        public void UpdateSummary(IEnumerable<ITaxable> taxables, decimal? deposit = null, Dictionary<string, decimal> inputs = null)
        {
            if (inputs == null)
            {
                inputs = getUserInputs();
            }
            currentTaxables = taxables.ToList();
            this.deposit = deposit;
            this.Items = SummaryProcessor.GetSummary(foreignCurrency == null ? 0 : foreignCurrency.Id, taxables, inputs, deposit);
            // Same conversion rule as ShowSummary.
            if (this.Items.Any(x => x.FinalAmount))
            {
                CurrencyInformation = CurrencyProcessor.ProcessCurrency(this.Items.Last(x => x.FinalAmount).Total.GetValueOrDefault(), this.Currency, foreignCurrency);
            }
            else
            {
                CurrencyInformation = CurrencyProcessor.ProcessCurrency(0, this.Currency, foreignCurrency);
            }
        }

        /// <summary>
        /// Stores the foreign currency, recomputes if a summary exists, and raises Rate so bound
        /// rate displays refresh.
        /// </summary>
        public void SetCurrency(Currency currency)
        {
            this.foreignCurrency = currency;
            if (currentTaxables != null)
                UpdateSummary(currentTaxables, deposit, this.getUserInputs());
            RaisePropertyChanged(() => Rate);
        }

        /// <summary>
        /// Selects a table only when an id is given that differs from DefaultTaxTable or when no
        /// default exists: with default 3, id 3 does nothing and id 4 selects table 4. Setting
        /// SelectedTaxTable fires TaxTableChanged, so the handler runs at once. This method uses
        /// the property-injected Container.
        /// </summary>
        public void SetTaxTable(int? taxTableId)
        {
            if (taxTableId.HasValue
                && (taxTableId.Value != DefaultTaxTable || !DefaultTaxTable.HasValue))
            {
                TaxTableSelection = Container.Resolve<TaxTableSelectionVM>();
                TaxTableSelection.TaxTableChanged += TaxTableSelection_TaxTableChanged;
                TaxTableSelection.SelectedTaxTable = TaxTableSelection.TaxTableList.FirstOrDefault(x => x.Id == taxTableId.Value);
            }
        }
    }
}
