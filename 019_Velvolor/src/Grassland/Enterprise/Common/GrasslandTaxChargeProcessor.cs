/*
 * Turns configured tax and charge components into compiled formulas, then runs them in order over
 * a list of taxable lines to build the rows of a tax breakdown. SetSettings stores the settings
 * and calls translateToProcess. That method rewrites each component's formula into C# through
 * regex rules and compiles it with CS-Script into a delegate. ProcessTax runs those delegates in
 * list order, passing each one the rows built so far so that later formulas can read earlier
 * results. RetrieveGrandTotal reduces that breakdown to the total of its last final row.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CSScriptLibrary;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.BusinessDomain;
using Grassland.Enterprise.Domain.DTO;

namespace Grassland.Enterprise.Common
{
    public class GrasslandTaxChargeProcessor : IGrasslandTaxChargeProcessor
    {
        /// <summary>
        /// The template is filled by string.Format, so doubled braces become the method body's
        /// single braces and {0} receives the formula text; a blank formula becomes plain total.
        /// </summary>
        public const string processFormatString = @"using System.Collections.Generic;
              using System.Linq;
              using Grassland.Enterprise.Common;
              using Grassland.Enterprise.Domain;
              using Grassland.Enterprise.Domain.DTO;
              public decimal? process(decimal? total, List<ITaxable> taxables, List<TaxChargeItem> existings, decimal input)
              {{
                   return {0};
              }}";

        private TaxChargeSettings taxChargeSettings;

        public List<TaxChargeItem> ProcessTax(List<ITaxable> taxables, Dictionary<string, decimal> inputs = null)
        {
            // Processes are built on first use when none exist yet; with no settings an empty list
            // is used, which gives a single Total row.
            if (TaxChargeCalculationProcesses == null)
            {
                if (taxChargeSettings != null)
                    translateToProcess();
                else
                    TaxChargeCalculationProcesses = new List<TaxChargeSettingProcess>();
            }

            var result = new List<TaxChargeItem>();
            List<TaxChargeItem> temps = new List<TaxChargeItem>();

            // Stays null only when no taxable has a Total; otherwise Sum skips the null totals.
            decimal? total = taxables.Any(x => x.Total.HasValue) ? taxables.Sum(x => x.Total) : null;

            if (TaxChargeCalculationProcesses.Count == 0)
            {
                result.Add(new TaxChargeItem() { Name = "Total", Total = total.GetValueOrDefault() });
                temps.Add(new TaxChargeItem() { Name = "Total", Total = total.GetValueOrDefault() });
            }
            decimal? previous = total;
            decimal input = 0;

            for (var i = 0; i < TaxChargeCalculationProcesses.Count; i++)
            {
                decimal? baseValue = total;
                var currentProcess = TaxChargeCalculationProcesses[i];
                // Input is reset only for manual-input components, so a later non-manual component
                // still receives the last manual value.
                if (currentProcess.ManualInput) input = 0;
                if (currentProcess.Process != null)
                {
                    if (currentProcess.ManualInput && inputs != null && inputs.ContainsKey(currentProcess.InputVariableName))
                    {
                        input = inputs[currentProcess.InputVariableName];
                    }
                    // An empty component Code matches every taxable; otherwise only lines with
                    // that TaxChargeCode count toward the base and are passed to the formula.
                    baseValue = taxables
                        .Where(x => string.IsNullOrEmpty(currentProcess.Code) || x.TaxChargeCode == currentProcess.Code)
                        .ToList()
                        .Sum(x => x.Total.GetValueOrDefault());
                    previous = currentProcess.Process(total, taxables
                        .Where(x => string.IsNullOrEmpty(currentProcess.Code) || x.TaxChargeCode == currentProcess.Code)
                        .ToList(), temps, input);
                }
                previous = currentProcess.Process != null ? previous : total;
                var item = new TaxChargeItem() { Name = currentProcess.Name, Total = previous, Amount = baseValue, TaxCode = currentProcess.VariableName, FinalAmount = currentProcess.Grand };
                if (currentProcess.ManualInput)
                {
                    // The input fills the name's placeholder, so a name "Service {0}%" with input
                    // 10 becomes "Service 10%".
                    item.Name = string.Format(item.Name, input);
                }
                // Hidden rows are still added to temps, so that existings[i] in a compiled formula
                // stays the row of the i-th component.
                if (!currentProcess.ShowOnlyIfHasValue || previous.GetValueOrDefault() != 0)
                    result.Add(item);
                temps.Add(item);
            }

            // When no component is marked Grand, the last shown row is treated as the final
            // amount.
            if (result.All(x => x.FinalAmount == false) && result.Any())
            {
                result.Last().FinalAmount = true;
            }
            return result;
        }

        public decimal RetrieveGrandTotal(List<ITaxable> taxables)
        {
            // If every row was hidden, the list is empty and Last throws; a null final total
            // becomes 0 below.
            var finalTotal = ProcessTax(taxables).Last(x => x.FinalAmount).Total;

            if (finalTotal == null) return 0;
            return finalTotal.Value;
        }


        private void translateToProcess()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>
            {
                {"FIVESEN\\((?<var>.[^)]*)\\)", "(decimal)Math.Round((decimal)((($1) * 20m)), MidpointRounding.AwayFromZero) / 20m"},
                {"SUM", "(total.HasValue? total.Value : 0m)"},
                {"\\b(\\d+(\\.\\d+)?)\\b", "$1m"},
                {"ROUND\\((?<var>.*), (?<decimalPlaces>\\d*)m\\)", "(decimal)Math.Round(($1), $2, MidpointRounding.AwayFromZero)"},
                {"ITEM", "taxables.Sum(x => x.Total)"},
                {"COUNT", "(taxables.Sum(x => x.Quantity).HasValue? (decimal)taxables.Sum(x => x.Quantity) : 0m)"}
            };

            if (taxChargeSettings.ExternalFunctions != null)
            {
                taxChargeSettings.ExternalFunctions.ToList().ForEach(x => dictionary.Add(x.Name, x.Function));
            }

            // Each component's variable name is rewritten to read the row at that component's
            // index. A formula can therefore only use components earlier in the list, because
            // temps holds just those rows when it runs.
            taxChargeSettings.TaxComponents.ForEach(x =>
            {
                dictionary.Add(string.Format("\\b{0}\\b", x.VariableName),
                    string.Format("existings[{0}].DisplayNumber", taxChargeSettings.TaxComponents.IndexOf(x)));
                if (x.ManualInput)
                {
                    dictionary.Add(string.Format("\\b{0}\\b", x.InputVariable),
                        string.Format("input"));
                }
            });

            TaxChargeCalculationProcesses = Enumerable.Select(taxChargeSettings.TaxComponents, x =>
            {
                // The substitutions are applied to the complete method text, the using lines and
                // signature included.
                var functionString = string.Format(processFormatString, string.IsNullOrEmpty(x.Formula) ? "total" : x.Formula);

                dictionary.ToList()
                    .ForEach(regex => functionString = Regex.Replace(functionString, regex.Key, regex.Value));
                System.Func<decimal?, List<ITaxable>, List<TaxChargeItem>, decimal, decimal?> newProcess = null;
                try
                {
                    newProcess = CSScript.Evaluator.LoadDelegate<System.Func<decimal?, List<ITaxable>, List<TaxChargeItem>, decimal, decimal?>>(functionString);
                }
                catch (System.Exception e)
                {
                    // A formula that fails to compile is reported under its component's
                    // VariableName, with the compiler error as the inner exception.
                    throw new System.ApplicationException(string.Format("Formula {0} is not valid.", x.VariableName), e);
                }

                return new TaxChargeSettingProcess()
                {
                    Name = x.ShortName,
                    VariableName = x.VariableName,
                    Code = x.ShortCode,
                    Process = newProcess,
                    Grand = x.Grand,
                    ManualInput = x.ManualInput,
                    InputVariableName = x.InputVariable,
                    InputDescription = x.InputDescription,
                    ShowOnlyIfHasValue = x.ShowOnlyIfHasValue
                };

            }).ToList();
        }

        public List<TaxChargeSettingProcess> TaxChargeCalculationProcesses { get; set; }

        public void SetSettings(TaxChargeSettings taxChargeSettings)
        {
            this.taxChargeSettings = taxChargeSettings;
            // Clearing the processes first means that null settings leave ProcessTax to build an
            // empty list and return the single Total row.
            TaxChargeCalculationProcesses = null;
            if (taxChargeSettings != null)
                this.translateToProcess();
        }
    }

    public class TaxChargeSettingProcess
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public System.Func<decimal?, List<ITaxable>, List<TaxChargeItem>, decimal, decimal?> Process { get; set; }
        public bool Grand { get; set; }

        public string VariableName { get; set; }

        public bool ManualInput { get; set; }
        public string InputVariableName { get; set; }
        public string InputDescription { get; set; }

        public bool ShowOnlyIfHasValue { get; set; }
    }
}
