/*
 * Tax structure choices by tier count, with fixed integer values 0 to 3.
 */
using System.ComponentModel.DataAnnotations;

namespace ObsaLin.Applications
{
    public enum TaxStructure
    {
        [Display(Name = "No Tax or Charges")]
        NoTaxCharge = 0,
        
        SingleTier = 1,

        TwoTier = 2,

        MultiTier = 3
    }
}
