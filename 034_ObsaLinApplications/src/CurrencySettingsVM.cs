using System.Globalization;
using Microsoft.Practices.Prism.ViewModel;

namespace ObsaLin.Applications
{
    /// <summary>
    /// The currency number format being edited: it starts as a copy of the current culture's,
    /// Positive and Negative show a sample amount in it; the advanced settings can be turned on
    /// and shown.
    /// </summary>
    public class CurrencySettingsVM : NotificationObject
    {
        private NumberFormatInfo numberFormat;

        public CurrencySettingsVM()
        {
            this.SetCultureNumberInfo(CultureInfo.CurrentCulture.NumberFormat);
        }

        public NumberFormatInfo NumberFormat
        {
            get { return this.numberFormat; }
        }

        public void SetCultureNumberInfo(NumberFormatInfo format)
        {
            this.numberFormat = (NumberFormatInfo)format.Clone();
            this.RaisePropertyChanged(() => this.NumberFormat);
            this.RaisePropertyChanged(() => this.Positive);
            this.RaisePropertyChanged(() => this.Negative);
        }

        public string CurrencySymbol
        {
            get { return this.numberFormat.CurrencySymbol; }
            set
            {
                this.numberFormat.CurrencySymbol = value;
                this.RaisePropertyChanged(() => this.Positive);
                this.RaisePropertyChanged(() => this.Negative);
            }
        }

        public string Positive
        {
            get { return 123456789M.ToString("C", this.numberFormat); }
        }

        public string Negative
        {
            get { return (-123456789M).ToString("C", this.numberFormat); }
        }

        public bool EnableAdvancedSettings { get; set; }

        public bool ShowAdvancedSettings { get; set; }
    }
}
