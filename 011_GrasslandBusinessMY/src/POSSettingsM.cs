/*
 * Enumerations for POS setup choices: tax inclusion, type of business, whether GST applies and
 * receipt printer width. Most values carry a DataAnnotations Display name as their label.
 */
using System.ComponentModel.DataAnnotations;

namespace Grassland.Business.MY
{
    public enum GSTType
    {
        [Display(Name = "Inclusive Tax")]
        Inclusive,

        [Display(Name = "Exclusive Tax")]
        Exclusive
    }

    public enum POSType
    {
        [Display(Name = "Food and Beverages ie. Restaurant, Spa (Taking Order)")]
        FNB,

        [Display(Name = "Retail ie. Convenient Store (No Taking Order)")]
        Retail
    }

    public enum HasGST
    {
        Yes,
        No
    }

    public enum PrinterType
    {
        [Display(Name = "58 mm")]
        Narrow,

        [Display(Name = "80 mm")]
        Wide
    }
}
