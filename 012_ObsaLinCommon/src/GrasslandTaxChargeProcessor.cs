/*
 * Turns configured tax and charge formulas into compiled delegates and runs them over taxable
 * lines. Each setting's formula text is rewritten by regular expressions into a C# expression and
 * compiled with CSScript the first time ProcessTax runs after SetSettings. ProcessTax then runs
 * the delegates in setting order, adding one TaxChargeItem for each. A formula reads earlier items
 * through the growing results list. RetrieveGrandTotal picks out the item marked as the final
 * amount.
 */
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ObsaLin.Common
{
    public class GrasslandTaxChargeProcessor
    {
        /// <summary>
        /// Doubled braces survive string.Format as single braces; {0} receives the rewritten
        /// formula as the method's return expression.
        /// </summary>
        public const string processFormatString =
              @"using System.Collections.Generic;
              using System.Linq;
              using ObsaLin.Common;
              using Grassland.Enterprise.Domain;
              using Grassland.Enterprise.Domain.DTO;
              public decimal? process(decimal? total, List<ITaxable> taxables, List<TaxChargeItem> existings)
              {{
                   return {0};
              }}";
        private TaxChargeSettings taxChargeSettings;

        /// <summary>
        /// Clearing the compiled list makes the next ProcessTax compile the new settings again.
        /// </summary>
        public void SetSettings(TaxChargeSettings taxChargeSettings)
        {
            this.taxChargeSettings = taxChargeSettings;
            this.taxChargeCalculationProcesses = null;
        }

        public List<TaxChargeSettingProcess> taxChargeCalculationProcesses 
        {
            set;
            get;
        }

        public List<TaxChargeItem> ProcessTax(List<ITaxable> taxables)
        {
            // Compilation is lazy and cached; with no settings an empty list is cached instead.
            if (this.taxChargeCalculationProcesses == null)
            {
                if (taxChargeSettings != null)
                {
                    translateToProcess();
                }
                else
                {
                    this.taxChargeCalculationProcesses = new List<TaxChargeSettingProcess>();
                }
            }

            List<TaxChargeItem> results = new List<TaxChargeItem>();
            // Null when no taxable has a Total; otherwise the sum skips null totals.
            decimal? taxableTotal = !taxables.Any(x => x.Total.HasValue) ? null : taxables.Sum(x => x.Total);
            // Without settings the result is a single "Total" row holding the plain sum, or 0.
            if (this.taxChargeCalculationProcesses.Count == 0)
            {
                results.Add(new TaxChargeItem()
                {
                    Name = "Total",
                    Total = taxableTotal.GetValueOrDefault()
                });
            }
            decimal? processTotal = taxableTotal;
            for (int i = 0; i < this.taxChargeCalculationProcesses.Count; i++)
            {
                TaxChargeSettingProcess currentProcess = this.taxChargeCalculationProcesses[i];
                if (currentProcess.Process != null)
                {
                    // Each process gets the overall taxable total, not the previous step's result,
                    // plus only the taxables whose code matches its Code (all of them when Code is
                    // empty). It also gets the results so far, so results[i] lines up with setting
                    // i.
                    processTotal = currentProcess.Process(taxableTotal, taxables.Where(x => string.IsNullOrEmpty(currentProcess.Code) || x.TaxChargeCode == currentProcess.Code).ToList<ITaxable>(), results);
                }
                processTotal = (currentProcess.Process != null) ? processTotal : taxableTotal;
                TaxChargeItem newTaxChargeItem = new TaxChargeItem
                {
                    Name = currentProcess.Name,
                    Total = processTotal,
                    FinalAmount = currentProcess.Grand
                };
                results.Add(newTaxChargeItem);
            }
            // If no setting is marked Grand, the last row becomes the final amount.
            if (results.All(x => !x.FinalAmount) && results.Any())
            {
                results.Last<TaxChargeItem>().FinalAmount = true;
            }
            return results;
        }

        public decimal RetrieveGrandTotal(List<ITaxable> taxables)
        {
            var list = ProcessTax(taxables);
            // ProcessTax always returns at least one row and ensures one is marked final, so Last
            // finds the last Grand row; a null total reads as 0.
            var total = list.Last(x => x.FinalAmount).Total;

            if (!total.HasValue) return 0M;
            return total.Value; 
        }

        private void translateToProcess()
        {
            // Replacements run one after another in the dictionary's enumeration order. SUM
            // becomes the null-safe total first, and its "0m" is left alone by the number rule
            // because \b does not match between 0 and m. Bare numbers such as 0.1 then become
            // 0.1m, which is why the ROUND pattern expects an m after the decimal places.
            var regexMap = new Dictionary<string, string>() { 
                { @"SUM", "(total.HasValue? total.Value : 0m)" },
                { @"\b(\d+(\.\d+)?)\b", "$1m" },
                { @"ROUND\((?<var>.*), (?<decimalPlaces>\d*)m\)", "(decimal)Math.Round(($1).Value, $2, MidpointRounding.AwayFromZero)" },
                { "ITEM", "taxables.Sum(x => x.Total)" },
                { "COUNT", "(taxables.Sum(x => x.Quantity).HasValue? (decimal)taxables.Sum(x => x.Quantity) : 0m)" }
            };

            if (this.taxChargeSettings.ExternalFunctions != null) {
                // Extra patterns from settings are added after the built-in ones; a key already
                // present makes Add throw.
                this.taxChargeSettings.ExternalFunctions.ToList().ForEach(x => regexMap.Add(x.Key, x.Value));
            }

            // Each VariableName, matched as a whole word, reads existings[index].Total for the
            // setting at that position. A formula can therefore only use settings that come before
            // it, and a duplicate name makes Add throw.
            this.taxChargeSettings.ForEach(x =>
            {
                regexMap.Add(String.Format(@"\b{0}\b", x.VariableName),
                    String.Format("existings[{0}].Total", this.taxChargeSettings.IndexOf(x)));
            });

            this.taxChargeCalculationProcesses = this.taxChargeSettings.Select(x =>
                                                  {
                                                      // An empty formula stands for the plain total.
                                                      string functionString = string.Format(processFormatString, string.IsNullOrEmpty(x.Formula) ? "total" : x.Formula);
                                                      regexMap.ToList<KeyValuePair<string, string>>().ForEach(regex =>
                                                      {
                                                          functionString = Regex.Replace(functionString, regex.Key, regex.Value);
                                                      });
                                                      Func<decimal?, List<ITaxable>, List<TaxChargeItem>, decimal?> func = null;
                                                      try
                                                      {
                                                          func = CSScriptLibrary.CSScript.Evaluator.LoadDelegate<Func<decimal?, List<ITaxable>, List<TaxChargeItem>, decimal?>>(functionString);
                                                      }
                                                      catch (Exception inner)
                                                      {
                                                          // A formula that will not compile stops the whole
                                                          // translation, naming the setting's VariableName.
                                                          throw new ApplicationException(string.Format("Formula {0} is not valid.", x.VariableName), inner);
                                                      }
                                                      return new TaxChargeSettingProcess
                                                      {
                                                          Name = x.ShortName,
                                                          Code = x.ShortCode,
                                                          Process = func,
                                                          Grand = x.Grand
                                                      };
                                                  }).ToList<TaxChargeSettingProcess>();
        }
    }

    /// <summary>
    /// One compiled step: display name, taxable-code filter, the delegate and whether it gives the
    /// grand total.
    /// </summary>
    public class TaxChargeSettingProcess
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public Func<decimal?, List<ITaxable>, List<TaxChargeItem>, decimal?> Process { get; set; }
        public bool Grand { get; set; }
    }

    public class TaxChargeSetting
    {
        public string ShortCode { get; set; }
        public string VariableName { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public string Formula { get; set; }
        public string Description { get; set; }
        public int Order { get; set; }
        public bool Grand { get; set; }
    }

    /// <summary>
    /// Settings in run order; ExternalFunctions maps extra regex patterns to their replacement
    /// text.
    /// </summary>
    public class TaxChargeSettings : List<TaxChargeSetting>
    {
        public Dictionary<string, string> ExternalFunctions { set; get; }
    }
}
