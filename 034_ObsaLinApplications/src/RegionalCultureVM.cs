/*
 * Holds regional format settings: the current culture's name, a sample date and amount, and a flag
 * for using a separate currency symbol. UpdateCurrencyFormat applies the flag by replacing the
 * current thread's culture, then asks bindings to re-render the sample amount.
 */
using Grassland.Enterprise.Common;
using System;
using System.Globalization;

namespace ObsaLin.Applications
{
    public class RegionalCultureVM : Microsoft.Practices.Prism.ViewModel.NotificationObject
    {
        [Dependency]
        public Grassland.Foundation.IConfigurationManager ConfigurationManager { get; set; }

        CultureInfo currentCulture { get; set; }

        private bool useDifferentSymbol = false;

        public DateTime CurrentDateTime { get; set; }
        public decimal CurrentValue { get; set; }

        public CurrencySettingsVM CurrencySettings { get; set; }

        public RegionalCultureVM(Grassland.Foundation.IConfigurationManager  configurationManager)
        {
            this.CurrencySettings = new CurrencySettingsVM();

            this.CurrentDateTime = DateTime.Now;
            this.CurrentValue = 123456789.123456m;
            currentCulture = CultureInfo.CurrentCulture;
            var defaultCulture = CultureInfo.CurrentUICulture;
            // Assigning through the setter raises the change notice. If the injected property is
            // already set, it also writes the value back to configuration.
            this.UseDifferentSymbol = configurationManager.Set<FormatConfiguration>().Get<bool>(x => x.Currency.UseDifferenctSymbol);
        }

        public string Name
        {
            get
            {
                return currentCulture.DisplayName;
            }
        }

        public bool UseDifferentSymbol {
            get {
                return this.useDifferentSymbol;
            }
            set {
                this.useDifferentSymbol = value;
                // Writes go through the injected property, not the constructor argument, so they
                // are skipped while that property is null.
                if (ConfigurationManager != null)
                {
                    ConfigurationManager.Set<FormatConfiguration>().Configure(x => x.Currency.UseDifferenctSymbol, this.useDifferentSymbol);
                }
                this.RaisePropertyChanged(() => this.UseDifferentSymbol);
            }
        }

        public void UpdateCurrencyFormat()
        {
            if(useDifferentSymbol)
            {
                // A culture built by name is writable, so its number format can be taken from
                // CurrencySettings. The culture captured at construction, and so Name, stays
                // unchanged.
                System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo(System.Threading.Thread.CurrentThread.CurrentCulture.Name) { NumberFormat = this.CurrencySettings.NumberFormat};
                this.RaisePropertyChanged(() => this.CurrentValue);
            }
            else if(!useDifferentSymbol)
            {
                // Rebuilding by name restores the culture's own number format, undoing an earlier
                // swap.
                System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo(System.Threading.Thread.CurrentThread.CurrentCulture.Name);
            }
            this.RaisePropertyChanged(()=>this.CurrentValue);
        }
    }
}
