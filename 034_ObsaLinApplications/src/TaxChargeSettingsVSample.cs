/*
 * Provides sample view-model data in which every getter builds fresh default instances on each
 * access.
 */
using ObsaLin.Common;
using System.Collections.Generic;

namespace ObsaLin.Applications
{
    public class TaxChargeSettingsVSample
    {
        public TaxChargeDecoSettingVM TaxChargeDecoSetting { get { return new TaxChargeDecoSettingVM(); } }
        /// <summary>
        /// Each read yields a new list, with two standard rates here and three complex charges
        /// below, so edits to one result never appear in the next read.
        /// </summary>
        public List<TaxChargeStandardEditVM> StandardRates { get { return new List<TaxChargeStandardEditVM>() { new TaxChargeStandardEditVM(), new TaxChargeStandardEditVM() }; } }
        public List<TaxChargeComplexEditVM> ComplexTaxCharges { get { return new List<TaxChargeComplexEditVM>() { new TaxChargeComplexEditVM(), new TaxChargeComplexEditVM(), new TaxChargeComplexEditVM() }; } }

    }

}
