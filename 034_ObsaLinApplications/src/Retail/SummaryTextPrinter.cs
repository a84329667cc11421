/*
 * Builds a period summary slip for a receipt printer and sends it as ESC/POS text. The constructor
 * reads the receipt width, header, footer and tax mode from configuration. Print runs on a
 * background task: it queries inventory sales, settlements, expenses and sales summary items for
 * the date range, and appends formatted lines to one list in a fixed section order. The list is
 * joined with line feeds, optionally re-encoded byte by byte, optionally prefixed with a logo and
 * followed by a cut, then handed to print. The injected services are properties filled by the
 * container, so they must be set before Print runs; the constructor uses only its parameter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ObsaLin.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain.DTO;
using System.ServiceModel;
using Grassland.POSDevice.Common;
using Grassland.Enterprise.Business;
using ObsaLin.Applications;
using Grassland.Dynamics.Controls;
using Grassland.Applications;
using Grassland.Enterprise.Common;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace ObsaLin.Applications.Retail
{


    public partial class SummaryTextPrinter
    {

        /// <summary>
        /// Column formatter for the report body; Print changes its LeftWidth and CenterWidth
        /// between sections, so its layout is shared state.
        /// </summary>
        private ThermalPrinterHelper thermalPrinterHelper;

        /// <summary>
        /// Supplies the configured header and footer lines, the document description and info
        /// lines, and the full-width separator.
        /// </summary>
        private TextPrinter textPrinter;

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        [Dependency]
        public IServiceBase<CompanyProfile> CompanyProfile { get; set; }
        [Dependency]
        public IServiceBase<Expense> Expenses { get; set; }
        [Dependency]
        public IServiceBase<Product> Products { get; set; }
        [Dependency]
        public IServiceBase<InventorySalesReportItem> InventorySalesReportItems { get; set; }
        [Dependency]
        public IServiceBase<SettlementReportItem> SettlementReportItems { get; set; }
        [Dependency]
        public ICollectionService<SalesSummaryReportItem> SalesSummaryReportItems { get; set; }

        /// <summary>
        /// Chooses what the Invoices Sum centre column shows: the full amount when true, or only
        /// the amount above the value when false.
        /// </summary>
        public bool EnableExclusiveTax { get; set; }

        /// <summary>
        /// Both formatters get the same configured receipt width. Header and footer fall back to
        /// empty lists, so later AddRange calls never receive null.
        /// </summary>
        public SummaryTextPrinter(IConfigurationManager configurationManager)
        {
            this.textPrinter = new TextPrinter(configurationManager.Set<CRMConfiguration>().Get(x => x.Retail.Receipt.Width));
            this.thermalPrinterHelper = new ThermalPrinterHelper(configurationManager.Set<CRMConfiguration>().Get(x => x.Retail.Receipt.Width));
            if (!string.IsNullOrEmpty(configurationManager.Set<CRMConfiguration>().Get(x => x.Retail.Receipt.Header)))
            {
                // Splits on CRLF or LF and trims each line, keeping empty entries so that blank
                // lines in the configured header still print.
                this.textPrinter.Header = configurationManager.Set<CRMConfiguration>().Get(x => x.Retail.Receipt.Header).Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None).Select(x => x.Trim()).ToList();
            }
            else
            {
                this.textPrinter.Header = new List<string>();
            }

            if (!string.IsNullOrEmpty(configurationManager.Set<CRMConfiguration>().Get(x => x.Retail.SummarySlipFooter)))
            {
                this.textPrinter.Footer = configurationManager.Set<CRMConfiguration>().Get(x => x.Retail.SummarySlipFooter).Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None).Select(x => x.Trim()).ToList();
            }
            else
            {
                this.textPrinter.Footer = new List<string>();
            }

            this.EnableExclusiveTax = configurationManager.Set<CRMConfiguration>().Get(x => x.Retail.ExclusiveTax);
        }

        /// <summary>
        /// Returns at once, because the slip is built and printed on a task. The empty continuation
        /// does nothing with the task's result or exception, so the caller gets no signal if the
        /// body throws. The withCashDrawerBalance argument is ANDed with a configuration flag.
        /// </summary>
        public void Print(DateTime startDate, DateTime endDate, bool withCashDrawerBalance = false)
        {
            Task.Factory.StartNew(() =>
            {
                // A branch id of zero means no branch filter. Any other value narrows inventory,
                // collection and invoice data to that branch; the expenses query is built without
                // it.
                var branchId = this.ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.Branch.CurrentBranchId);
                var textsToPrint = new List<string>();

                textsToPrint.AddRange(this.textPrinter.PrintHeader());
                textsToPrint.Add(string.Empty);
                var printDateTime = DateTime.Now;
                if (!string.IsNullOrEmpty(this.ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Retail.Receipt.DocumentIdDescription)))
                {
                    textsToPrint.Add(this.textPrinter.Formatter.PrintDocumentDescription(this.ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Retail.Receipt.DocumentIdDescription)));
                }
                textsToPrint.Add(ESCPOSCommands.EnterDoubleHeight + ESCPOSCommands.EnterDoubleWidth + "Summary" + ESCPOSCommands.ExitDoubleHeight + ESCPOSCommands.ExitDoubleWidth);
                textsToPrint.Add(this.textPrinter.Formatter.PrintDocumentInfo(printDateTime, string.Empty));
                textsToPrint.Add(this.textPrinter.PrintLine());
                textsToPrint.Add(string.Empty);
                // Gives the left column the receipt width minus 15, with 5 for the centre; for a
                // width of 32 that is 17 and 5. This is reset on every call because the Invoices
                // Sum section shrinks LeftWidth later.
                this.thermalPrinterHelper.LeftWidth = this.ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Retail.Receipt.Width) - 5 - 10;
                this.thermalPrinterHelper.CenterWidth = 5;
                #region Inventory

                var itemReport = this.InventorySalesReportItems.Query(new Grassland.Foundation.DTO.QueryModel()
                {
                    StartDate = startDate,
                    EndDate = endDate
                }).List;
                // Inventory rows are filtered in memory after the query, unlike the collection and
                // invoice data, which are filtered in the query itself.
                if (branchId != 0)
                {
                    itemReport = itemReport.Where(x => x.BranchId == branchId);
                }
                textsToPrint.Add(this.thermalPrinterHelper.PrintLeftRight("From:", startDate.ToString("dd/MM/yyyy hh:mm tt")));
                textsToPrint.Add(this.thermalPrinterHelper.PrintLeftRight("To:", endDate.ToString("dd/MM/yyyy hh:mm tt")));
                textsToPrint.Add(string.Empty);
                textsToPrint.Add("Sales");
                textsToPrint.Add(this.thermalPrinterHelper.PrintLeftCenterRight("Item", "QTY", "Total"));
                textsToPrint.Add(this.thermalPrinterHelper.PrintLine());

                // Prints one name line and one code/quantity/total line per item. Name and code
                // come from the first row of the group. For example, rows of qty 2 and qty 1 at
                // 1.50 give quantity 3 and total 4.50.
                itemReport
                    .GroupBy(x => x.ItemId)
                    .ToList()
                    .ForEach(x =>
                    {
                        textsToPrint.Add(this.thermalPrinterHelper.PrintLeft(x.First().Name));
                        textsToPrint.Add(this.thermalPrinterHelper.PrintLeftCenterRight(x.First().ItemCode, x.Sum(y => y.QuantityInvoiced).ToString(), x.Sum(y => y.UnitPrice * (decimal)y.QuantityInvoiced).ToString("F2")));
                    });

                textsToPrint.Add(this.thermalPrinterHelper.PrintLine());

                // The label counts distinct items, while the quantity is summed over all rows and
                // shown with two decimals, unlike the per-item quantity lines.
                textsToPrint.Add(this.thermalPrinterHelper.PrintLeftCenterRight("Subtotal (" + itemReport.GroupBy(x => x.ItemId).Count() + ")", itemReport.Sum(x => x.QuantityInvoiced).ToString("F2"), itemReport.Sum(x => x.UnitPrice * (decimal)x.QuantityInvoiced).ToString("F2")));
                textsToPrint.Add(this.thermalPrinterHelper.PrintLine());
                textsToPrint.Add(this.thermalPrinterHelper.PrintLeftRight("Total", itemReport.Sum(x => x.UnitPrice * (decimal)x.QuantityInvoiced).ToString("F2")));
                textsToPrint.Add(string.Empty);
                textsToPrint.Add(string.Empty);

                #endregion

                #region Collection

                textsToPrint.Add("Collection");
                var collectionReport = this.SettlementReportItems.Query(new SettlementReportItemQueryModel()
                {
                    StartDate = startDate,
                    EndDate = endDate,
                    Includes = null
                }).List;
                // When a branch is set, the unfiltered result is replaced by a second query
                // carrying BranchId, so the first query's list goes unused in that case.
                if (branchId != 0)
                {
                    collectionReport = this.SettlementReportItems.Query(new SettlementReportItemQueryModel()
                    {
                        StartDate = startDate,
                        EndDate = endDate,
                        BranchId = branchId
                    }).List;
                }
                textsToPrint.Add(this.thermalPrinterHelper.PrintLeftRight("Type", "Total"));
                textsToPrint.Add(this.thermalPrinterHelper.PrintLine());
                // One line per payment type with its summed amount. collectionReport is reused
                // later for Payments and for the cash drawer balance.
                collectionReport.GroupBy(x => x.PaymentType).ToList()
                    .ForEach(x =>
                    {
                        textsToPrint.Add(this.thermalPrinterHelper.PrintLeftRight(x.Key, x.Sum(y => y.Amount).ToString("F2")));
                    });
                textsToPrint.Add(this.thermalPrinterHelper.PrintLine());
                textsToPrint.Add(this.thermalPrinterHelper.PrintLeftRight("Total", collectionReport.Sum(y => y.Amount).ToString("F2")));
                textsToPrint.Add(string.Empty);
                textsToPrint.Add(string.Empty);

                #endregion

                #region Expenses

                // Stays zero when the expenses section is switched off, which makes the cash
                // drawer ending balance ignore expenses in that case.
                var expensesAmount = 0.0M;
                if (this.ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Retail.SummarySlipWithExpenses))
                {
                    textsToPrint.Add("Expenses");
                    textsToPrint.Add(this.thermalPrinterHelper.PrintLeftRight("Detail", "Total"));
                    textsToPrint.Add(this.thermalPrinterHelper.PrintLine());

                    // Builds a text filter on the audit creation date, using 24-hour date
                    // formatting inside DATETIME literals.
                    var query = string.Format("it.Audit.CreatedDate BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm:ss}' AND DATETIME'{1:yyyy-MM-dd HH:mm:ss}'", startDate, endDate);
                    var expenses = this.Expenses.GetCollection(query);
                    foreach (var expense in expenses)
                    {
                        textsToPrint.Add(this.thermalPrinterHelper.PrintLeftRight(expense.Description, expense.Amount.ToString("F2")));
                    }
                    expensesAmount = expenses.Sum(y => y.Amount);
                    textsToPrint.Add(this.thermalPrinterHelper.PrintLeftRight("Total", expensesAmount.ToString("F2")));
                    textsToPrint.Add(string.Empty);
                    textsToPrint.Add(string.Empty);
                }

                #endregion

                #region Payments

                if (this.ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Retail.SummarySlipWithPaymentDetails))
                {
                    textsToPrint.Add("Payments");
                    textsToPrint.Add(this.thermalPrinterHelper.PrintLeft("Payment Type"));
                    textsToPrint.Add(this.thermalPrinterHelper.PrintLeftRight("Detail", "Total"));
                    textsToPrint.Add(this.thermalPrinterHelper.PrintLine());

                    // Keeps only payment types where at least one row has a non-empty reference,
                    // but then lists every row of a kept group, including rows whose reference is
                    // empty.
                    var paymentMethodGroups = collectionReport.GroupBy(x => x.PaymentType).Where(x => x.Any(y => !string.IsNullOrEmpty(y.Reference))).ToList();
                    paymentMethodGroups
                        .ForEach(x =>
                        {
                            textsToPrint.Add(this.thermalPrinterHelper.PrintLeft(x.Key));
                            x.ToList().ForEach(y =>
                            {
                                // The wrap variant returns several lines, so a long reference
                                // flows onto extra lines instead of being cut off.
                                textsToPrint.AddRange(this.thermalPrinterHelper.PrintLeftRightWrap(y.Reference, y.Amount.ToString("F2")));
                            });
                            textsToPrint.Add(this.thermalPrinterHelper.PrintLeftRight("Total", x.Sum(y => y.Amount).ToString("F2")));
                        });
                    textsToPrint.Add(string.Empty);
                    textsToPrint.Add(string.Empty);
                }

                #endregion

                #region Invoices

                // Filters on the document date, which is a different field from the audit date
                // used for expenses. The branch condition is appended in the variant below.
                var salesQuery = string.Format("(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm:ss}' AND DATETIME'{1:yyyy-MM-dd HH:mm:ss}')", startDate, endDate);

                if (branchId != 0)
                {
                    salesQuery = string.Format("(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm:ss}' AND DATETIME'{1:yyyy-MM-dd HH:mm:ss}') AND it.BranchId = {2}", startDate, endDate, branchId);
                }
                var sales = this.SalesSummaryReportItems.GetCollection(salesQuery);
                // The query result is split by Canceled. salesList feeds totals and averages;
                // voidSales feeds the void counts and listing.
                var salesList = sales.Where(x => !x.Canceled).ToList();
                var voidSales = sales.Where(x => x.Canceled).ToList();


                // Printed only when both the configuration flag and the caller's argument are
                // true.
                if (this.ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Retail.SummarySlipWithCashDrawerBalance) && withCashDrawerBalance)
                {
                    textsToPrint.Add("Cash Drawer");
                    textsToPrint.Add(this.thermalPrinterHelper.PrintLine());
                    var startingBalance = this.ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Retail.CashRegisterBalance.Balance);

                    textsToPrint.Add(this.thermalPrinterHelper.PrintLeftRight("Starting Balance", startingBalance.ToString("F2")));

                    // Only settlement rows with PaymentMethodId 1 count towards the ending
                    // balance. For example, a start of 200, those rows summing to 500 and expenses
                    // of 50 give 650.00.
                    var endingBalance = startingBalance + collectionReport.Where(x => x.PaymentMethodId == 1).Sum(x => x.Amount) - expensesAmount;
                    textsToPrint.Add(this.thermalPrinterHelper.PrintLeftRight("Ending Balance", endingBalance.ToString("F2")));
                    textsToPrint.Add(string.Empty);
                }

                if (this.ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Retail.SummarySlipWithDocumentDetails))
                {
                    textsToPrint.Add("Invoices");
                    textsToPrint.Add(this.thermalPrinterHelper.PrintLeftRight("Document No", "Total"));
                    textsToPrint.Add(this.thermalPrinterHelper.PrintLine());

                    // Rows are grouped per document, and each document's total is read from its
                    // first row; TotalValue is treated as a per-document figure repeated on each
                    // row.
                    var salesGroup = salesList.GroupBy(x => x.DocumentId).ToList();
                    salesGroup.ForEach(x =>
                    {
                        textsToPrint.Add(this.thermalPrinterHelper.PrintLeftRight(x.First().DocumentId, x.First().TotalValue.ToString("F2")));
                    });
                    textsToPrint.Add(this.thermalPrinterHelper.PrintLeftRight("Total (" + salesGroup.Count() + ")", salesGroup.Sum(x => x.First().TotalValue).ToString("F2")));
                    textsToPrint.Add(string.Empty);

                    var voidSalesGroup = voidSales.GroupBy(x => x.DocumentId).ToList();
                    textsToPrint.Add("Void Invoices");
                    voidSalesGroup.ForEach(x =>
                    {
                        textsToPrint.Add(this.thermalPrinterHelper.PrintLeftRight(x.First().DocumentId, x.First().TotalValue.ToString("F2")));
                    });
                    textsToPrint.Add(this.thermalPrinterHelper.PrintLeftRight("Total (" + voidSalesGroup.Count() + ")", voidSalesGroup.Sum(x => x.First().TotalValue).ToString("F2")));

                    textsToPrint.Add(string.Empty);
                    textsToPrint.Add(string.Empty);
                }
                // This guard keeps the average below from dividing by a zero document count.
                if (salesList.Any())
                {
                    textsToPrint.Add("Sales Summary");
                    textsToPrint.Add(this.thermalPrinterHelper.PrintLine());
                    // First and last receipt are taken from all sales, including canceled ones,
                    // ordered by DocumentId as a string. The receipt count also includes voids.
                    textsToPrint.Add(this.thermalPrinterHelper.PrintLeftRight("First Receipt", sales.OrderBy(x => x.DocumentId).First().DocumentId));
                    textsToPrint.Add(this.thermalPrinterHelper.PrintLeftRight("Last Receipt", sales.OrderBy(x => x.DocumentId).Last().DocumentId));
                    textsToPrint.Add(this.thermalPrinterHelper.PrintLeftRight("No. of Receipt", sales.GroupBy(x => x.DocumentId).Count().ToString()));
                    textsToPrint.Add(this.thermalPrinterHelper.PrintLeftRight("No. of Void Receipt", voidSales.GroupBy(x => x.DocumentId).Count().ToString()));
                    // Sums each document's first-row TotalValue and divides by the document count;
                    // for example, documents of 100 and 50 give 75.00.
                    textsToPrint.Add(this.thermalPrinterHelper.PrintLeftRight("Average Per Receipt", (salesList.GroupBy(x => x.DocumentId).Sum(x => x.First().TotalValue) / salesList.GroupBy(x => x.DocumentId).Count()).ToString("F2")));
                    textsToPrint.Add(string.Empty);
                }

                #endregion

                #region Invoices Sum

                var summaryIncludes = this.ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Retail.SummarySlipSumIncludes);
                var summaryIncludesList = new List<string>();
                if (!string.IsNullOrEmpty(summaryIncludes))
                {
                    // A comma-separated list of summary item names. An empty setting leaves the
                    // list empty, which the filter below treats as including every item.
                    summaryIncludesList = summaryIncludes.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
                }

                textsToPrint.Add("Invoices Sum");
                // Moves three characters from the left column to the centre so that the "T.Amt"
                // column fits. The change stays on the helper until the next Print resets it.
                this.thermalPrinterHelper.LeftWidth = this.thermalPrinterHelper.LeftWidth - 3;
                this.thermalPrinterHelper.CenterWidth = this.thermalPrinterHelper.CenterWidth + 3;
                textsToPrint.Add(this.thermalPrinterHelper.PrintLeftCenterRight("Item", "T.Amt", "Total"));
                textsToPrint.Add(this.thermalPrinterHelper.PrintLine());
                // Groups non-canceled sales by summary item name, keeping a group only when no
                // include list is set or its name appears in the list exactly.
                salesList.GroupBy(x => x.SummaryItemName).Where(x => summaryIncludesList.Count == 0 || summaryIncludesList.Contains(x.Key)).ToList().ForEach(x =>
                {
                    var totalValue = x.Sum(y => y.SummaryItemValue);
                    var amount = x.Sum(y => y.SummaryItemAmount);

                    var additionalAmount = string.Empty;

                    // For amount 110 and value 100, the non-exclusive mode shows 10.00 and the
                    // exclusive mode shows 110.00. When the amount does not exceed the value, the
                    // centre column is blank in both modes.
                    if (!this.EnableExclusiveTax)
                        additionalAmount = amount - totalValue > 0 ? (amount - totalValue).ToString("F2") : string.Empty;
                    else
                        additionalAmount = amount - totalValue > 0 ? amount.ToString("F2") : string.Empty;

                    textsToPrint.Add(this.thermalPrinterHelper.PrintLeftCenterRight(x.First().SummaryItemName, additionalAmount, totalValue.ToString("F2")));
                });

                #endregion

                #region Invoices Sum

                // Trailing blank lines feed paper past the last printed section before the footer
                // and an optional cut.
                textsToPrint.Add(string.Empty);
                textsToPrint.Add(string.Empty);
                textsToPrint.Add(string.Empty);
                textsToPrint.Add(string.Empty);
                textsToPrint.Add(string.Empty);
                textsToPrint.Add(string.Empty);
                textsToPrint.Add(string.Empty);
                textsToPrint.Add(string.Empty);
                textsToPrint.Add(string.Empty);
                textsToPrint.Add(string.Empty);
                textsToPrint.Add(string.Empty);
                textsToPrint.Add(string.Empty);


                #endregion

                textsToPrint.AddRange(this.textPrinter.PrinterFooter());

                var printContent = string.Empty;
                // Debug mode and the no-translation setting both join the strings unchanged; the
                // debug output goes to a preview window rather than the printer.
                if (this.ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Retail.ESCPOSPrintingDebugMode))
                {
                    printContent = string.Join(ESCPOSCommands.LineFeed, textsToPrint.Select(x => x).ToArray());
                }
                else if (this.ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Retail.POSDevice.WithoutChineseCodePageTranslation))
                {
                    printContent = string.Join(ESCPOSCommands.LineFeed, textsToPrint);
                }
                else
                {
                    // Each line is encoded with code page 936 and decoded as ISO-8859-1. This maps
                    // every byte to one char, so the raw writer receives those exact bytes.
                    printContent = string.Join(ESCPOSCommands.LineFeed, textsToPrint.Select(x => System.Text.Encoding.GetEncoding("ISO-8859-1").GetString(System.Text.Encoding.GetEncoding(936).GetBytes(x))).ToArray());
                }

                // First() needs at least one company profile row. The logo goes before the
                // translated text and is not re-encoded.
                if (this.ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Retail.Receipt.ShowLogo))
                {
                    var companyProfile = this.CompanyProfile.GetCollection().First();
                    if (companyProfile.Logo != null)
                    {
                        // The logo bytes are passed as Base64 together with the configured
                        // multiplier, and the result is treated as printable command text.
                        string image = ESCPOSImage.GetImage(Convert.ToBase64String(companyProfile.Logo), this.ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Retail.Receipt.Multiplier));
                        printContent = image + ESCPOSCommands.LineFeed + printContent;
                    }
                }
                // The cut command is appended after the footer and the blank feed lines.
                if (this.ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Retail.Receipt.CutPaperAfterPrint))
                {
                    printContent += ESCPOSCommands.PartialCut;
                }
                // The whole payload, including the logo and the cut, is wrapped in the enter and
                // exit commands.
                this.print(ESCPOSCommands.EnterChineseMode + printContent + ESCPOSCommands.ExitChineseMode);

            }).ContinueWith(x => { });
        }

        /// <summary>
        /// Sends finished ESC/POS text either to a preview window or straight to a printer. Any
        /// failure is reported through the interaction service and is not rethrown.
        /// </summary>
        private void print(string texts)
        {
            try
            {
                string printerName = this.ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Retail.POSDevice.PrinterName);
                if (string.IsNullOrEmpty(printerName))
                {
                    // A fixed printer name is used when none is configured.
                    printerName = "XP-58";
                }

                if (this.ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Retail.ESCPOSPrintingDebugMode))
                {
                    var thread = new System.Threading.Thread(() =>
                    {
                        var escpos = new Grassland.Enterprise.Applications.ESCPOSPrinterDemo();
                        escpos.SetText(texts, printerName);
                        // The handler is attached before the window is shown. Dispatcher.Run
                        // keeps the thread alive until the window closes and shuts it down.
                        escpos.Closed += (sender2, e2) => escpos.Dispatcher.InvokeShutdown();
                        escpos.Show();
                        System.Windows.Threading.Dispatcher.Run();
                    });
                    // The preview window needs a single-threaded apartment thread with its own
                    // dispatcher, separate from the background task that calls this method.
                    thread.SetApartmentState(System.Threading.ApartmentState.STA);
                    thread.Start();
                }
                else
                {
                    // Writes the string to the printer by name without further conversion, so the
                    // earlier byte mapping decides what the printer receives.
                    Grassland.Enterprise.Common.RawPrinterHelper.WriteToPrinter(printerName, texts);
                }
            }
            catch (EndpointNotFoundException)
            {
                // Connection failures get a message pointing at the address setting, while every
                // other exception gets a generic retry message.
                this.InteractionService.Error(string.Format("Unable to connect to POS Devices. Please make sure 'Address' is valid."),
                    string.Format("Error"));
            }
            catch (Exception)
            {
                this.InteractionService.Error(string.Format("Unable to connect to POS Devices. Please try again later."), string.Format("Error"));
            }
        }
    }
}
