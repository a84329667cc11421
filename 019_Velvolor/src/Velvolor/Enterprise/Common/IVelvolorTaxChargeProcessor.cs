using System.Collections.Generic;
using Velvolor.Enterprise.Domain;
using Velvolor.Enterprise.Domain.BusinessDomain;
using Velvolor.Enterprise.Domain.DTO;

namespace Velvolor.Enterprise.Common
{
    public interface IVelvolorTaxChargeProcessor
    {
        /// <summary>
        /// Inputs are optional and default to null when no manual values are supplied.
        /// </summary>
        List<TaxChargeItem> ProcessTax(List<ITaxable> taxables, Dictionary<string, decimal> inputs = null);

        void SetSettings(TaxChargeSettings taxChargeSettings);

        decimal RetrieveGrandTotal(List<ITaxable> taxables);
    }

}
