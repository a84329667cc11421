/*
 * Holds the settings for a Malaysian business setup: a company profile, the lists of tax codes,
 * and a flag that turns GST on or off. The top class is marked as a Grassland configuration and
 * groups the other two classes as properties. Only the tax code properties are given defaults.
 */
using Grassland.Declarative;

namespace Grassland.Business.MY
{
    [GrasslandConfigurations]
    public class MalaysiaBusinessConfiguration
    {
        public CompanyProfileConfiguration CompanyProfile { get; set; }

        public TaxConfiguration OutputInputTax { get; set; }

        public bool GSTEnable { get; set; }
    }
    
    public class CompanyProfileConfiguration
    {
        public string CompanyRegisrationNumber { get; set; }

        public string CompanyGSTNumber { get; set; }

        public string GAFVersion { get; set; }

        public string ProductVersion { get; set; }

        public System.DateTime PeriodStart { get; set; }

        public System.DateTime PeriodEnd { get; set; }
    }

    public class TaxConfiguration
    {
        /// <summary>
        /// The default is a single quoted string of comma-separated tax code names. These three
        /// inclusive codes also appear in both lists below.
        /// </summary>
        [DefaultConfiguration("\"Incl. GST @6%,Incl. SR @6%,Incl. ZR @0%\"")]
        public string InclusiveTaxCodes
        {
            get;
            set;
        }

        [DefaultConfiguration("\"GST @6%,Incl. GST @6%,Incl. SR @6%,Incl. ZR @0%,SR @6%,ZR @0%\"")]
        public string InputTaxCodes
        {
            get;
            set;
        }

        /// <summary>
        /// The default is the same as InputTaxCodes, so input and output codes start out identical.
        /// </summary>
        [DefaultConfiguration("\"GST @6%,Incl. GST @6%,Incl. SR @6%,Incl. ZR @0%,SR @6%,ZR @0%\"")]
        public string OutputTaxCodes
        {
            get;
            set;
        }

        public TaxConfiguration()
        { }
    }
}
