/*
 * Edits one currency and keeps its number formatting in a CurrencySettingsVM while the user works.
 * When the model is loaded, the settings take the currency's stored format. Before saving, the
 * symbol and the whole NumberFormatInfo are written back onto the model as XML. After a save that
 * did not fault, the current rate is added to the rate history. OneCurrency and BaseCurrency are
 * preview strings that update only when RefreshCommand runs.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity;
using System.Globalization;
using System.IO;
using System.Windows.Input;
using System.Xml.Serialization;
using System.Threading.Tasks;

namespace ObsaLin.Applications
{
    public class CurrencyEditVM : GrasslandEditVM<Currency>
    {
        [Dependency]
        public IServiceBase<Grassland.Enterprise.Domain.CurrencyRateHistory> CurrencyRateHistories { get; set; }

        public CurrencySettingsVM CurrencySettings { get; set; }

        public CurrencyEditVM()
        {
            // Advanced format options are allowed but start collapsed.
            CurrencySettings = new CurrencySettingsVM();
            CurrencySettings.EnableAdvancedSettings = true;
            CurrencySettings.ShowAdvancedSettings = false;
        }

        protected override void modelRetrieved(UriQuery query)
        {
            // A stored currency is edited in its own format, not the culture's.
            CurrencySettings.SetCultureNumberInfo(Model.NumberFormat);
        }

        public string OneCurrency
        {
            // Formats the number 1 with the format being edited, so the user can preview a single
            // unit; with a symbol of € and two digits it could read €1.00, depending on the chosen
            // pattern.
            get { return 1M.ToString("c", CurrencySettings.NumberFormat); }
        }

        public string BaseCurrency
        {
            // Formats the rate in the user's own culture to four decimals; for example, a rate of
            // 1.2345 shows as $1.2345 under en-US.
            get { return Model.Rate.ToString("C4", CultureInfo.CurrentCulture.NumberFormat); }
        }

        protected override bool preSave(out bool isNew)
        {
            Model.Symbol = CurrencySettings.NumberFormat.CurrencySymbol;

            // Serializing the full NumberFormatInfo stores every format setting in CurrencyFormat,
            // not only the symbol copied above.
            XmlSerializer serializer = new XmlSerializer(typeof(NumberFormatInfo));
            using (StringWriter sw = new StringWriter())
            {
                serializer.Serialize(sw, CurrencySettings.NumberFormat);
                Model.CurrencyFormat = sw.ToString();
            }

            return base.preSave(out isNew);
        }

        protected override bool postSave(Task<Currency> task, bool isNew)
        {
            // A history row is added after every successful save, for both new and existing
            // currencies, even when the rate did not change; a faulted save adds no row.
            if (!task.IsFaulted)
            {
                CurrencyRateHistories.Submit(new CurrencyRateHistory
                {
                    CurrencyId = task.Result.Id,
                    Rate = Model.Rate
                });
            }
            return base.postSave(task, isNew);
        }

        private DelegateCommand refreshCommand;
        public ICommand RefreshCommand
        {
            get { return refreshCommand ?? (refreshCommand = new DelegateCommand(Refresh)); }
        }

        private void Refresh()
        {
            RaisePropertyChanged(() => OneCurrency);
            RaisePropertyChanged(() => BaseCurrency);
        }
    }
}
