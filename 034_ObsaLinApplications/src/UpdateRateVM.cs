/*
 * Edits only the exchange rate of one currency and is reached from the ribbon tab's update
 * command. Whenever the Model property changes, the rate it holds is kept in originalRate, so the
 * screen can show the old rate beside the new one being typed. After a save that did not fault,
 * the new rate is added to the rate history.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Windows.Input;
using System.Xml.Serialization;

namespace ObsaLin.Applications
{
    public class UpdateRateVM : GrasslandEditVM<Currency>
    {
        [Dependency]
        public IServiceBase<CurrencyRateHistory> CurrencyRateHistories { get; set; }

        /// <summary>
        /// 用于保存汇率报价
        /// </summary>
        private decimal originalRate;

        public UpdateRateVM()
        {
            includes = new string[] { "History" };
            // Subscribing in the constructor means the Model change notification is caught, and
            // that notification is what fills originalRate.
            this.PropertyChanged += UpdateRateVM_PropertyChanged;
        }

        private void UpdateRateVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Model")
            {
                originalRate = Model.Rate;

            }
        }

        public string OneCurrency
        {
            get { return 1M.ToString("c", Model.NumberFormat); }
        }

        public string BaseCurrency
        {
            get { return Model.Rate.ToString("C4", CultureInfo.CurrentCulture.NumberFormat); }
        }

        public string CurrentBaseCurrency
        {
            // Stays at the rate captured when Model was set; for example, a loaded rate of 1.2
            // keeps showing as $1.2000 in en-US while Model.Rate is being edited.
            get { return originalRate.ToString("C4", CultureInfo.CurrentCulture.NumberFormat); }
        }

        protected override bool postSave(System.Threading.Tasks.Task<Currency> task, bool isNew)
        {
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

        /// <summary>
        /// CurrentBaseCurrency is not refreshed here, because originalRate changes only when Model
        /// changes.
        /// </summary>
        private void Refresh()
        {
            RaisePropertyChanged(() => OneCurrency);
            RaisePropertyChanged(() => BaseCurrency);
        }
    }
}
