using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.BusinessDomain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Regions;
using Xunit;

namespace Grassland.Client.Tests
{
    /// <summary>Documents made on their screens, in the server install after its first run (Installs).</summary>
    [Collection("Hosts")]
    public class TaxTests
    {
        private readonly Installs installs;

        public TaxTests(Installs installs)
        {
            this.installs = installs;
        }

        /// <summary>
        /// Tax tables SST8 (the default) and SST6 as the settings screens store them, the clerk logged on: an
        /// invoice of 4 × 25 + 1 × 150 made on its screen (034 InvoiceEditVM) is shown and stored with SST8's tax.
        /// </summary>
        [Fact]
        public void AnInvoiceMadeOnItsScreen_IsShownAndStoredWithTheDefaultTablesTax()
        {
            var saved = installs.Server.Run(c => Tax.InvoiceMadeOnItsScreen(c));

            Assert.Equal("Subtotal 250.00 | SST 8% 20.00 | Total 270.00", saved.Item1);
            Assert.Equal(270m, Installs.Query("SELECT \"Currency_Total\" FROM dbo.\"Invoices\" WHERE \"Id\" = @id", saved.Item2));
        }
    }

    /// <summary>What the jobs call in the install's domain.</summary>
    public static class Tax
    {
        /// <summary>The summary the invoice's screen shows, and the id of the invoice it saves.</summary>
        public static Tuple<string, int> InvoiceMadeOnItsScreen(IUnityContainer c)
        {
            // The program runs from its folder (another test's install, once disposed, may leave the process in a deleted one,
            // where the tax formulas' compiler cannot start).
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            var tables = c.Resolve<IServiceBase<TaxTable>>();
            tables.Submit(Table("SST8", "SST 8%", "0.08"));
            tables.Submit(Table("SST6", "SST 6%", "0.06"));
            // As the general settings screen (034 GeneralSettingsVM.Accept) stores the default table.
            var configuration = c.Resolve<IConfigurationManager>();
            configuration.Set<EnterpriseConfiguration>().Configure(x => x.TaxCharge.DefaultTaxTableName, "SST8");
            configuration.Save();
            try
            {
                var guard = c.Resolve<IGrasslandSecurityGuard>();
                guard.CreateUser("taxclerk", "Secret-3", "taxclerk@example.com");
                if (!guard.Authenticate("taxclerk", "Secret-3")) throw new InvalidOperationException("not logged on");

                dynamic edit = c.Resolve(Type.GetType("ObsaLin.Applications.InvoiceEditVM, ObsaLin.Applications", true));
                ((INavigationAware)edit).OnNavigatedTo(new NavigationContext(null, new Uri("InvoiceV", UriKind.Relative)));
                Invoice invoice = edit.Model;
                invoice.CustomerName = "Tax Customer";
                invoice.BillTo = "1 Main Street";
                var lines = edit.InvoiceLines;
                // Each line as the lines' AddCommand adds it, less its extensions' views (WPF controls).
                foreach (var (quantity, price) in new[] { (4, 25m), (1, 150m) })
                {
                    var line = new InvoiceLine { No = invoice.InvoiceLines.Count + 1, Item = "ITEM-" + price, Description = "Item", Quantity = quantity, UnitValue = price };
                    invoice.InvoiceLines.Add(line);
                    lines.InvoiceLines.Add((dynamic)Activator.CreateInstance(Type.GetType("ObsaLin.Applications.InvoiceLineVM, ObsaLin.Applications", true), line));
                }
                // As the lines' grid does when a cell's edit ends.
                lines.UpdateTotal();
                IEnumerable<TaxChargeItem> shown = lines.Summary.Items;
                var summary = string.Join(" | ", shown.Select(x => x.Name + " " + x.Total.GetValueOrDefault().ToString("0.00")));

                return Tuple.Create(summary, (int)Screens.Save(edit));
            }
            finally
            {
                // The install's other tests make their documents with no default table.
                configuration.Set<EnterpriseConfiguration>().Configure(x => x.TaxCharge.DefaultTaxTableName, null);
                configuration.Save();
                c.Resolve<GrasslandTaxChargeProcessor>().SetSettings(null);
                c.Resolve<IRuntimeStorage>().Remove("DefaultTaxTable");
            }
        }

        /// <summary>A single tier at the rate, with subtotal and grand total, as the tax table screen's settings make it.</summary>
        private static TaxTable Table(string name, string shortName, string rate)
        {
            var settings = new TaxChargeSettings();
            settings.TaxComponents.Add(new TaxChargeSetting { Name = "Subtotal", ShortName = "Subtotal", Formula = "SUM", VariableName = "SUBTOTAL" });
            settings.TaxComponents.Add(new TaxChargeSetting { Name = "Sales and Service Tax", ShortName = shortName, Formula = "SUM * " + rate, VariableName = "TIER1" });
            settings.TaxComponents.Add(new TaxChargeSetting { Name = "Grand Total", ShortName = "Total", Formula = "TIER1 + SUM", VariableName = "GTOTAL" });
            var table = new TaxTable { Name = name, TaxStructure = TaxStructure.SingleTier, Settings = settings };
            table.Dynamic.Serialize();
            return table;
        }
    }
}
