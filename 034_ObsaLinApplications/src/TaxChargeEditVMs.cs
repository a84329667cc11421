using Microsoft.Practices.Prism.ViewModel;

namespace ObsaLin.Applications
{
    /// <summary>
    /// One tax or charge component as edited in the complex tax structure; Final is the stored
    /// setting's Grand.
    /// </summary>
    public class TaxChargeComplexEditVM : NotificationObject
    {
        public string Name { get; set; }
        public string ShortName { get; set; }
        public string ShortCode { get; set; }
        public string Formula { get; set; }
        public string VariableName { get; set; }
        public string Description { get; set; }
        public bool Final { get; set; }
        public bool ManualInput { get; set; }
        public string InputVariable { get; set; }
        public string InputDescription { get; set; }
        public bool ShowOnlyIfHasValue { get; set; }
    }

    /// <summary>
    /// The lines the standard tax structures add after the taxes: a subtotal, a rounding to
    /// NearestDecimal places (or to five sen) and the grand total, each under its own name.
    /// </summary>
    public class TaxChargeDecoSettingVM : NotificationObject
    {
        public TaxChargeDecoSettingVM()
        {
            this.NearestDecimal = 2;
        }

        public bool WithSubtotal { get; set; }
        public string SubtotalName { get; set; }
        public bool WithRounding { get; set; }
        public string RoundingName { get; set; }
        public RoundingType RoundingType { get; set; }
        public int NearestDecimal { get; set; }
        public bool WithGrandTotal { get; set; }
        public string GrandTotalName { get; set; }
    }
}
