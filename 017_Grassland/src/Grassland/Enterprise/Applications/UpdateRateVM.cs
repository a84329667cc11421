/*
 * Edits a currency's exchange rate and, after each successful save, records the saved rate as a
 * new history entry. The rate loaded with the model is kept in originalRate so the screen can show
 * the stored value next to the one being edited.
 */
using Grassland.Applications;
using Grassland.Business;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System.ComponentModel;
using System.Globalization;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Grassland.Enterprise.Applications
{
    public class UpdateRateVM : GrasslandEditVM<Currency>
    {
        private decimal originalRate;

        [Dependency]
        public IServiceBase<CurrencyRateHistory> CurrencyRateHistories { get; set; }

        #region Constructor

        public UpdateRateVM()
        {
            // Sets the inherited includes to the single name History.
            includes = new[] { "History" };
            this.PropertyChanged += UpdateRateVM_PropertyChanged;
        }

        void UpdateRateVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Model")
            {
                // The snapshot is taken each time Model is replaced, before any edit, so
                // CurrentBaseCurrency keeps showing the stored rate.
                this.originalRate = this.Model.Rate;
            }
        }

        #endregion

        #region Properties

        public string OneCurrency
        {
            get { return new decimal(1).ToString("c", Model.NumberFormat); }
        }

        public string BaseCurrency
        {
            // Uses the current culture with four decimals, so 1.23456 in en-US shows as $1.2346,
            // while OneCurrency uses the currency's own number format.
            get { return Model.Rate.ToString("C4", CultureInfo.CurrentCulture.NumberFormat); }
        }

        public string CurrentBaseCurrency
        {
            get { return this.originalRate.ToString("C4", CultureInfo.CurrentCulture.NumberFormat); }
        }

        protected override bool postSave(Task<Currency> task, bool isNew)
        {
            // task.Result is read only when the save did not fault.
            if (!task.IsFaulted)
            {
                this.CurrencyRateHistories.Submit(new CurrencyRateHistory()
                {
                    CurrencyId = task.Result.Id,
                    Rate = this.Model.Rate,
                });
            }
            return base.postSave(task, isNew);
        }

        #endregion


        #region Commands

        private DelegateCommand refreshCommand;
        public ICommand RefreshCommand
        {
            get { return this.refreshCommand ?? (this.refreshCommand = new DelegateCommand(this.Refresh)); }
        }

        private void Refresh()
        {
            // CurrentBaseCurrency is not raised, since originalRate changes only when Model does.
            this.RaisePropertyChanged(() => this.OneCurrency);
            this.RaisePropertyChanged(() => this.BaseCurrency);
        }

        #endregion
    }
}
