/*
 * Plain data holders that describe tax and charge components. Each component has a formula string,
 * an ordering, a flag that marks it as grand, and optional manual-input fields. TaxChargeSettings
 * groups the components with named external functions. Its constructor creates an empty
 * TaxComponents list but does not create ExternalFunctions, which stays null until a list is
 * assigned.
 */
using System;
using System.Collections.Generic;

namespace Grassland.Enterprise.Domain.BusinessDomain
{
    public class TaxChargeSetting
    {
        public string ShortCode { get;set; }
        public string VariableName { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public string Formula { get; set; }
        public string Description { get; set; }
        public int Order { get; set; }
        public bool Grand { get; set; }
        public bool ManualInput { get; set; }
        public string InputVariable { get; set; }
        public string InputDescription { get; set; }
        public bool ShowOnlyIfHasValue { get; set; }
    }

    public class TaxChargeSettings
    {
        public TaxChargeSettings()
        {
            this.TaxComponents = new List<TaxChargeSetting>();
        }
        public List<TaxChargeSetting> TaxComponents { get; set; }
        /// <summary>
        /// Not initialized by the constructor, so readers must handle null.
        /// </summary>
        public List<TaxChargeExternalFunction> ExternalFunctions { get; set; }
    }
    public class TaxChargeExternalFunction
    {
        public String Name { get; set; }
        public String Function { get; set; }
    }
}
