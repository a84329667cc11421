/*
 * Contract for tax-charge computation: SetSettings supplies settings, ProcessTax turns taxables
 * and optional named inputs into summary rows, RetrieveGrandTotal returns one total.
 */
using System.Collections.Generic;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.BusinessDomain;
using Grassland.Enterprise.Domain.DTO;

namespace Grassland.Enterprise.Common
{
    public interface IGrasslandTaxChargeProcessor
    {
        List<TaxChargeItem> ProcessTax(List<ITaxable> taxables, Dictionary<string, decimal> inputs = null);

        void SetSettings(TaxChargeSettings taxChargeSettings);

        decimal RetrieveGrandTotal(List<ITaxable> taxables);
    }

}
