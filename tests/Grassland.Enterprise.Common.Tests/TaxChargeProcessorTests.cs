/*
 * Tests GrasslandTaxChargeProcessor driven by TaxChargeSettings formulas. Each component names a
 * variable that later formulas can use, beside SUM over all lines and ITEM over the lines matching
 * the component's ShortCode. SetSettings compiles the formulas and must come before ProcessTax,
 * which evaluates the components in the order they were added. A manual-input component reads its
 * value from a dictionary keyed by its input variable and shows that value in its name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.BusinessDomain;
using Xunit;

namespace Grassland.Enterprise.Common.Tests
{
    public class TaxChargeProcessorTests
    {
        public TaxChargeProcessorTests()
        {
            // Names and totals are formatted with the current culture, so en-US keeps the expected
            // texts fixed.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        }

        private static List<ITaxable> lines()
        {
            // The lines total 2 × 50 + 50.55 = 150.55, and only the 100 from the SR line is taxed.
            return new List<ITaxable>
            {
                new InvoiceLine { Quantity = 2, UnitValue = 50m, TaxChargeCode = "SR" },
                new InvoiceLine { Quantity = 1, UnitValue = 50.55m, TaxChargeCode = "ZR" }
            };
        }

        /// <summary>
        /// ShortName works as a format string: {0} is replaced by the component's manual input.
        /// </summary>
        private static TaxChargeSetting component(string variable, string name, string formula)
        {
            return new TaxChargeSetting { VariableName = variable, ShortName = name, Formula = formula };
        }

        [Fact]
        public void ProcessTax_EvaluatesSumRoundAndManualInputFormulasOverTheLines()
        {
            var settings = new TaxChargeSettings();
            settings.TaxComponents.Add(component("SUBTOTAL", "Subtotal", "SUM"));
            // Components read the variables before them; DISC uses SUM and the manual PCT.
            var discount = component("DISC", "Discount {0}%", "ROUND(SUM * PCT / 100, 2)");
            discount.ManualInput = true;
            discount.InputVariable = "PCT";
            settings.TaxComponents.Add(discount);
            // ShortCode SR limits ITEM to the lines with tax code SR: 100 × 0.06 = 6.
            var tax = component("TAX", "SR 6%", "ITEM * 0.06");
            tax.ShortCode = "SR";
            settings.TaxComponents.Add(tax);
            // The grand total is 150.55 - 15.06 + 6.00 = 141.49.
            var grand = component("GRAND", "Total", "SUBTOTAL - DISC + TAX");
            grand.Grand = true;
            settings.TaxComponents.Add(grand);

            var processor = new GrasslandTaxChargeProcessor();
            processor.SetSettings(settings);
            // PCT = 10 fills both the discount's {0} and its formula.
            var items = processor.ProcessTax(lines(), new Dictionary<string, decimal> { { "PCT", 10m } });

            Assert.Equal(new[] { "Subtotal", "Discount 10%", "SR 6%", "Total" }, items.Select(x => x.Name));
            // 10% of 150.55 is 15.055, rounded away from zero; the tax counts only the SR line (100).
            Assert.Equal(new decimal?[] { 150.55m, 15.06m, 6.00m, 141.49m }, items.Select(x => x.Total));
            // Amount holds the base the tax was taken on: the 100 from the SR lines.
            Assert.Equal(100m, items[2].Amount);
            Assert.Equal(new[] { false, false, false, true }, items.Select(x => x.FinalAmount));
            // The grand total is read without manual inputs, so the discount is 0 there.
            Assert.Equal(156.55m, processor.RetrieveGrandTotal(lines()));
        }

        [Fact]
        public void ProcessTax_GivesAManualInputWithoutAValueZeroNotTheEarlierInput()
        {
            var settings = new TaxChargeSettings();
            var discount = component("DISC", "Discount {0}%", "ROUND(SUM * PCT / 100, 2)");
            discount.ManualInput = true;
            discount.InputVariable = "PCT";
            settings.TaxComponents.Add(discount);
            var charge = component("CHG", "Charge {0}", "CHARGE");
            charge.ManualInput = true;
            charge.InputVariable = "CHARGE";
            settings.TaxComponents.Add(charge);
            var processor = new GrasslandTaxChargeProcessor();
            processor.SetSettings(settings);

            // CHARGE has no entry in the inputs, so it evaluates to 0 and its name shows 0, not
            // the 10 given for PCT.
            var items = processor.ProcessTax(lines(), new Dictionary<string, decimal> { { "PCT", 10m } });

            Assert.Equal(new[] { "Discount 10%", "Charge 0" }, items.Select(x => x.Name));
            Assert.Equal(new decimal?[] { 15.06m, 0m }, items.Select(x => x.Total));
        }

        [Fact]
        public void ProcessTax_HidesEmptyLinesAndMarksTheLastFinalWithoutAGrandLine()
        {
            var settings = new TaxChargeSettings();
            settings.TaxComponents.Add(component("SUBTOTAL", "Subtotal", "SUM"));
            var service = component("SVC", "Service", "ITEM * 0.1");
            service.ShortCode = "SV";
            // No line has code SV, so ITEM is 0 and the service line is hidden; Subtotal is left
            // alone and becomes the final line.
            service.ShowOnlyIfHasValue = true;
            settings.TaxComponents.Add(service);
            var processor = new GrasslandTaxChargeProcessor();
            processor.SetSettings(settings);

            var items = processor.ProcessTax(lines());

            Assert.Equal("Subtotal", items.Single().Name);
            Assert.True(items.Single().FinalAmount);
        }

        [Fact]
        public void ProcessTax_WithoutSettingsGivesTheLinesTotal()
        {
            // With no settings at all, the processor returns one final line holding the lines'
            // total.
            var items = new GrasslandTaxChargeProcessor().ProcessTax(lines());

            Assert.Equal(150.55m, items.Single().Total);
            Assert.True(items.Single().FinalAmount);
        }

        [Fact]
        public void SetSettings_RefusesAFormulaThatDoesNotCompile()
        {
            var settings = new TaxChargeSettings();
            // "+*" does not parse, so SetSettings is expected to throw an ApplicationException
            // that names the variable.
            settings.TaxComponents.Add(component("BAD", "Bad", "SUM +* 2"));

            var error = Assert.Throws<ApplicationException>(() => new GrasslandTaxChargeProcessor().SetSettings(settings));
            Assert.Equal("Formula BAD is not valid.", error.Message);
        }
    }
}
