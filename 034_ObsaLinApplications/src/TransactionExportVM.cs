/*
 * Exports accounting records for a date window into five Excel workbooks and remembers where the
 * window ended, as the view model of a Prism navigation view. The window runs from the stored last
 * export date, or one year back when none is stored, up to EndDate. Export asks for a file name
 * and then handles five record kinds the same way: it queries one injected service, deletes any
 * old workbook, writes a header row and one row per record, and saves. After the fifth workbook it
 * stores EndDate in the accounting configuration as the next window's start. The constructor reads
 * that stored date through the configuration manager passed to it, while Export writes it through
 * the injected property.
 */
using AutoMapper;
using Grassland.Enterprise.Business.Accounting;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain.DTO.Accounts;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;

namespace ObsaLin.Applications
{
	/// <summary>
	/// Implements INavigationAware so Prism asks this instance whether it can serve a navigation
	/// request. It always answers yes, so an existing instance is reused, along with its dates.
	/// </summary>
	public class TransactionExportVM : NotificationObject, INavigationAware
	{
		/// <summary>
		/// Unity fills [Dependency] properties only after the constructor returns, so they are null
		/// during construction. That is why the constructor uses its own configurationManager
		/// parameter instead of this property.
		/// </summary>
		[Dependency]
		public IConfigurationManager ConfigurationManager { get; set; }

		[Dependency]
		public IUnityContainer Container { get; set; }

		/// <summary>
		/// Export queries each of these five services exactly once, each with the same StartDate
		/// and EndDate, and writes each result to its own workbook.
		/// </summary>
		[Dependency]
		public IServiceBase<ARExport> ARExports { get; set; }

		[Dependency]
		public IServiceBase<CashBookExport> CashBookExports { get; set; }

		[Dependency]
		public IServiceBase<CashBookTransactionExport> CashBookTransactionExports { get; set; }

		[Dependency]
		public IServiceBase<DetailInvoiceTransactionExport> DetailInvoiceTransactions { get; set; }

		[Dependency]
		public IServiceBase<DetailPaymentTransactionExport> DetailPaymentTransactions { get; set; }

		/// <summary>
		/// Null means no export has been stored yet. Export then starts its window one year before
		/// today at midnight.
		/// </summary>
		[UIHint("DateTime")]
		public DateTime? LastExportDate
		{
			get
			{
				return lastExportDate;
			}
			set
			{
				lastExportDate = value;
				RaisePropertyChanged(() => LastExportDate);
			}
		}

		/// <summary>
		/// Upper bound of the export window. It starts as the current time and is reset to the
		/// current time after each completed export.
		/// </summary>
		[UIHint("DateTime")]
		public DateTime EndDate
		{
			get
			{
				return endDate;
			}
			set
			{
				endDate = value;
				RaisePropertyChanged(() => EndDate);
			}
		}

		public string ViewName
		{
			get
			{
				return "Export Transactions";
			}
		}

		/// <summary>
		/// Assigns the backing field directly, so no change notification is raised for
		/// LastExportDate. EndDate goes through its setter.
		/// </summary>
		public TransactionExportVM(IConfigurationManager configurationManager)
		{
			lastExportDate = configurationManager.Set<AccountingConfiguration>().Get(x => x.LastExportDate);
			EndDate = DateTime.Now;
		}

		public ICommand ExportCommand
		{
			get
			{
				// Created on first read and cached, so every binding gets the same command.
				// Because CanExport always returns true, the command is always enabled.
				return exportCommand ?? (exportCommand = new DelegateCommand(Export, CanExport));
			}
		}

		/// <summary>
		/// Cancelling the dialog leaves the files and the stored date untouched. Every workbook
		/// path is built from the single chosen file name.
		/// </summary>
		private void Export()
		{
			var saveFileDialog = new System.Windows.Forms.SaveFileDialog
			{
				Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*",
				RestoreDirectory = true
			};
			if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// LastExportDate does not change until after the last workbook is saved, so all
				// five queries in one run compute the same start.
				var arexports = ARExports.Query(new QueryModel
				{
					StartDate = (LastExportDate ?? DateTime.Today.AddYears(-1)),
					EndDate = EndDate
				});
				// The chosen file is replaced, since the dialog has already confirmed overwriting it,
				// so the "ARInvoices" sheet is always added to a new workbook.
				File.Delete(saveFileDialog.FileName);
				// ExcelPackage writes nothing to disk until Save. The using block releases the
				// package after each workbook.
				using (var excelPackage = new ExcelPackage(new FileInfo(saveFileDialog.FileName)))
				{
					var excelWorksheet = excelPackage.Workbook.Worksheets.Add("ARInvoices");
					// Row 1 holds the headers, so record i goes in row i + 2. For example, the
					// first record, with i = 0, lands in row 2.
					excelWorksheet.SetValue(1, 1, "DocNo");
					excelWorksheet.SetValue(1, 2, "DocDate");
					excelWorksheet.SetValue(1, 3, "DebtorCode");
					excelWorksheet.SetValue(1, 4, "JournalType");
					excelWorksheet.SetValue(1, 5, "DisplayTerm");
					excelWorksheet.SetValue(1, 6, "SalesAgent");
					excelWorksheet.SetValue(1, 7, "Description");
					excelWorksheet.SetValue(1, 8, "CurrencyCode");
					excelWorksheet.SetValue(1, 9, "CurrencyRate");
					excelWorksheet.SetValue(1, 10, "Note");
					excelWorksheet.SetValue(1, 11, "AccNo");
					excelWorksheet.SetValue(1, 12, "ToAccountRate");
					excelWorksheet.SetValue(1, 13, "DetailDescription");
					excelWorksheet.SetValue(1, 14, "ProjNo");
					excelWorksheet.SetValue(1, 15, "DeptNo");
					excelWorksheet.SetValue(1, 16, "TaxType");
					excelWorksheet.SetValue(1, 17, "TaxAmount");
					excelWorksheet.SetValue(1, 18, "Amount");
					excelWorksheet.SetValue(1, 19, "InclusiveTax");
					excelWorksheet.SetValue(1, 20, "BeforeTaxAmount");
					// Copied into a list so that Count and indexing work in the loop below.
					var list = arexports.List.ToList();
					for (int i = 0; i < list.Count; i++)
					{
						excelWorksheet.SetValue(i + 2, 1, list[i].DocumentNumber);
						excelWorksheet.SetValue(i + 2, 2, list[i].DocumentDate);
						// The date is stored as a real date value, and only the display uses the
						// dd/MM/yy format. The detail workbooks store dates as text instead.
						excelWorksheet.Cells[i + 2, 2].Style.Numberformat.Format = "dd/MM/yy";
						excelWorksheet.SetValue(i + 2, 3, list[i].DebtorCode);
						excelWorksheet.SetValue(i + 2, 4, list[i].JournalType);
						excelWorksheet.SetValue(i + 2, 5, list[i].DisplayTerm);
						excelWorksheet.SetValue(i + 2, 6, list[i].SalesAgent);
						excelWorksheet.SetValue(i + 2, 7, list[i].Description);
						excelWorksheet.SetValue(i + 2, 8, list[i].CurrencyCode);
						excelWorksheet.SetValue(i + 2, 9, list[i].CurrencyRate);
						excelWorksheet.SetValue(i + 2, 10, list[i].Note);
						excelWorksheet.SetValue(i + 2, 11, list[i].AccountNumber);
						excelWorksheet.SetValue(i + 2, 12, list[i].ToAccountRate);
						excelWorksheet.SetValue(i + 2, 13, list[i].DetailDescription);
						excelWorksheet.SetValue(i + 2, 14, list[i].ProjNumber);
						excelWorksheet.SetValue(i + 2, 15, list[i].DeptNumber);
						excelWorksheet.SetValue(i + 2, 16, list[i].TaxType);
						// Math.Round changes the stored value, not only its display. By default it
						// rounds halves to even, so 0.125 becomes 0.12 and 0.135 becomes 0.14.
						excelWorksheet.SetValue(i + 2, 17, Math.Round(list[i].TaxAmount, 2));
						excelWorksheet.Cells[i + 2, 17].Style.Numberformat.Format = "0.00";
						excelWorksheet.SetValue(i + 2, 18, Math.Round(list[i].Amount, 2));
						excelWorksheet.Cells[i + 2, 18].Style.Numberformat.Format = "0.00";
						// The flag is written as the text T or F, not as an Excel boolean.
						excelWorksheet.SetValue(i + 2, 19, list[i].InclusiveTax ? "T" : "F");
						excelWorksheet.SetValue(i + 2, 20, Math.Round(list[i].BeforeTaxAmount, 2));
						excelWorksheet.Cells[i + 2, 20].Style.Numberformat.Format = "0.00";
					}
					excelPackage.Save();
				}
				var cashBookExports = CashBookExports.Query(new QueryModel
				{
					StartDate = (LastExportDate ?? DateTime.Today.AddYears(-1)),
					EndDate = EndDate
				});
				// For example, choosing C:\out\May.xlsx produces C:\out\May-CB.xlsx. An existing
				// file with that name, an earlier export's, is replaced like the chosen one.
				var cashBookPath = Path.GetDirectoryName(saveFileDialog.FileName) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(saveFileDialog.FileName) + "-CB.xlsx";
				// File.Delete does nothing when the file is absent, so the first export into a
				// folder does not fail here.
				File.Delete(cashBookPath);
				using (var excelPackage = new ExcelPackage(new FileInfo(cashBookPath)))
				{
					var excelWorksheet = excelPackage.Workbook.Worksheets.Add("CashBook");
					excelWorksheet.SetValue(1, 1, "DocNo");
					excelWorksheet.SetValue(1, 2, "DocDate");
					excelWorksheet.SetValue(1, 3, "Desc");
					excelWorksheet.SetValue(1, 4, "ReceiveFrom");
					excelWorksheet.SetValue(1, 5, "Payment Method");
					excelWorksheet.SetValue(1, 6, "Payment Amount");
					var list = cashBookExports.List.ToList();
					for (int i = 0; i < list.Count; i++)
					{
						excelWorksheet.SetValue(i + 2, 1, list[i].DocumentNumber);
						excelWorksheet.SetValue(i + 2, 2, list[i].DocumentDate);
						excelWorksheet.Cells[i + 2, 2].Style.Numberformat.Format = "dd/MM/yy";
						excelWorksheet.SetValue(i + 2, 3, list[i].Description);
						excelWorksheet.SetValue(i + 2, 4, list[i].ReceiveFrom);
						excelWorksheet.SetValue(i + 2, 5, list[i].PaymentMethod);
						excelWorksheet.SetValue(i + 2, 6, Math.Round(list[i].PaymentAmount, 2));
						excelWorksheet.Cells[i + 2, 6].Style.Numberformat.Format = "0.00";
					}
					excelPackage.Save();
				}
				var cashBookTransactionExports = CashBookTransactionExports.Query(new QueryModel
				{
					StartDate = (LastExportDate ?? DateTime.Today.AddYears(-1)),
					EndDate = EndDate
				});
				// Built the same way as the cash book path, with a -CBTrans suffix. For example,
				// May.xlsx becomes May-CBTrans.xlsx in the same folder. Any older file with that
				// name is deleted first.
				var cashBookTransactionsPath = Path.GetDirectoryName(saveFileDialog.FileName) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(saveFileDialog.FileName) + "-CBTrans.xlsx";
				File.Delete(cashBookTransactionsPath);
				using (var excelPackage = new ExcelPackage(new FileInfo(cashBookTransactionsPath)))
				{
					// This sheet has no date column. Its rows are tied to their cash book
					// documents only through the DocNo column.
					var excelWorksheet = excelPackage.Workbook.Worksheets.Add("CashBookTrans");
					excelWorksheet.SetValue(1, 1, "Acc. No.");
					excelWorksheet.SetValue(1, 2, "Account Desc.");
					excelWorksheet.SetValue(1, 3, "Description");
					excelWorksheet.SetValue(1, 4, "Amount");
					excelWorksheet.SetValue(1, 5, "TaxType");
					excelWorksheet.SetValue(1, 6, "GST");
					excelWorksheet.SetValue(1, 7, "DocNo");
					excelWorksheet.SetValue(1, 8, "InclusiveTax");
					excelWorksheet.SetValue(1, 9, "BeforeTaxAmount");
					var list = cashBookTransactionExports.List.ToList();
					for (int i = 0; i < list.Count; i++)
					{
						// Amounts here follow the same rounding as the AR invoice sheet: rounded
						// to two places and shown with a 0.00 format.
						excelWorksheet.SetValue(i + 2, 1, list[i].AccountNumber);
						excelWorksheet.SetValue(i + 2, 2, list[i].AccountDescription);
						excelWorksheet.SetValue(i + 2, 3, list[i].Description);
						excelWorksheet.SetValue(i + 2, 4, Math.Round(list[i].Amount, 2));
						excelWorksheet.Cells[i + 2, 4].Style.Numberformat.Format = "0.00";
						excelWorksheet.SetValue(i + 2, 5, list[i].TaxType);
						excelWorksheet.SetValue(i + 2, 6, Math.Round(list[i].GST, 2));
						excelWorksheet.Cells[i + 2, 6].Style.Numberformat.Format = "0.00";
						excelWorksheet.SetValue(i + 2, 7, list[i].DocumentNumber);
						excelWorksheet.SetValue(i + 2, 8, list[i].InclusiveTax ? "T" : "F");
						excelWorksheet.SetValue(i + 2, 9, Math.Round(list[i].BeforeTaxAmount, 2));
						excelWorksheet.Cells[i + 2, 9].Style.Numberformat.Format = "0.00";
					}
					excelPackage.Save();
				}
				var ardetailInvoice = DetailInvoiceTransactions.Query(new QueryModel
				{
					StartDate = (LastExportDate ?? DateTime.Today.AddYears(-1)),
					EndDate = EndDate
				});
				// Suffix -ARInvoiceDetail, derived from the chosen name like the other extra
				// workbooks.
				var invoiceDetailPath = Path.GetDirectoryName(saveFileDialog.FileName) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(saveFileDialog.FileName) + "-ARInvoiceDetail.xlsx";
				File.Delete(invoiceDetailPath);
				using (var excelPackage = new ExcelPackage(new FileInfo(invoiceDetailPath)))
				{
					var excelWorksheet = excelPackage.Workbook.Worksheets.Add("AR Invoice");
					excelWorksheet.SetValue(1, 1, "DocNo");
					excelWorksheet.SetValue(1, 2, "DocDate");
					excelWorksheet.SetValue(1, 3, "DebtorCode");
					excelWorksheet.SetValue(1, 4, "JournalType");
					excelWorksheet.SetValue(1, 5, "DisplayTerm");
					excelWorksheet.SetValue(1, 6, "Description");
					excelWorksheet.SetValue(1, 7, "CurrencyCode");
					excelWorksheet.SetValue(1, 8, "CurrencyRate");
					excelWorksheet.SetValue(1, 9, "InclusiveTax");
					excelWorksheet.SetValue(1, 10, "AccNo");
					excelWorksheet.SetValue(1, 11, "ToAccountRate");
					excelWorksheet.SetValue(1, 12, "DetailDescription");
					excelWorksheet.SetValue(1, 13, "TaxType");
					excelWorksheet.SetValue(1, 14, "TaxableAmt");
					excelWorksheet.SetValue(1, 15, "TaxAdjustment");
					excelWorksheet.SetValue(1, 16, "Amount");
					var list = ardetailInvoice.List.ToList();
					for (int i = 0; i < list.Count; i++)
					{
						excelWorksheet.SetValue(i + 2, 1, list[i].DocumentNumber);
						// Unlike the first two sheets, this sheet writes the date and numeric
						// columns as preformatted strings, so Excel stores them as text. With the
						// current culture's separators, 1.5 becomes "1.50" and a date becomes
						// "dd/MM/yy".
						excelWorksheet.SetValue(i + 2, 2, list[i].DocumentDate.ToString("dd/MM/yy"));
						excelWorksheet.SetValue(i + 2, 3, list[i].DebtorCode);
						excelWorksheet.SetValue(i + 2, 4, list[i].JournalType);
						excelWorksheet.SetValue(i + 2, 5, list[i].DisplayTerm);
						excelWorksheet.SetValue(i + 2, 6, list[i].Description);
						excelWorksheet.SetValue(i + 2, 7, list[i].CurrencyCode);
						excelWorksheet.SetValue(i + 2, 8, list[i].CurrencyRate);
						excelWorksheet.SetValue(i + 2, 9, list[i].InclusiveTax ? "T" : "F");
						excelWorksheet.SetValue(i + 2, 10, list[i].AccountNumber);
						// F2 fixes two decimal places in the text, without changing the value's
						// type in the source record.
						excelWorksheet.SetValue(i + 2, 11, list[i].ToAccountRate.ToString("F2"));
						excelWorksheet.SetValue(i + 2, 12, list[i].DetailDescription);
						excelWorksheet.SetValue(i + 2, 13, list[i].TaxType);
						excelWorksheet.SetValue(i + 2, 14, list[i].TaxableAmount.ToString("F2"));
						excelWorksheet.SetValue(i + 2, 15, list[i].TaxAdjustment.ToString("F2"));
						excelWorksheet.SetValue(i + 2, 16, list[i].Amount.ToString("F2"));
					}
					excelPackage.Save();
				}
				var ardetailPayment = DetailPaymentTransactions.Query(new QueryModel
				{
					StartDate = (LastExportDate ?? DateTime.Today.AddYears(-1)),
					EndDate = EndDate
				});
				// Suffix -ARPaymentDetail, derived from the chosen name like the other extra
				// workbooks.
				var paymentDetailPath = Path.GetDirectoryName(saveFileDialog.FileName) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(saveFileDialog.FileName) + "-ARPaymentDetail.xlsx";
				File.Delete(paymentDetailPath);
				using (var excelPackage = new ExcelPackage(new FileInfo(paymentDetailPath)))
				{
					var excelWorksheet = excelPackage.Workbook.Worksheets.Add("AR Payment");
					excelWorksheet.SetValue(1, 1, "DocNo");
					excelWorksheet.SetValue(1, 2, "DocDate");
					excelWorksheet.SetValue(1, 3, "DebtorCode");
					excelWorksheet.SetValue(1, 4, "Description");
					excelWorksheet.SetValue(1, 5, "CurrencyCode");
					excelWorksheet.SetValue(1, 6, "ToHomeRate");
					excelWorksheet.SetValue(1, 7, "ToDebtorRate");
					excelWorksheet.SetValue(1, 8, "PaymentMethod");
					excelWorksheet.SetValue(1, 9, "ChequeNo");
					excelWorksheet.SetValue(1, 10, "PaymentAmt");
					excelWorksheet.SetValue(1, 11, "ToBankRate");
					excelWorksheet.SetValue(1, 12, "KnockOffDocType");
					excelWorksheet.SetValue(1, 13, "KnockOffDocNo");
					excelWorksheet.SetValue(1, 14, "KnockOffAmt");
					var list = ardetailPayment.List.ToList();
					for (int i = 0; i < list.Count; i++)
					{
						excelWorksheet.SetValue(i + 2, 1, list[i].DocumentNumber);
						// Written as text formatted dd/MM/yy, the same as in the invoice detail
						// sheet.
						excelWorksheet.SetValue(i + 2, 2, list[i].DocumentDate.ToString("dd/MM/yy"));
						excelWorksheet.SetValue(i + 2, 3, list[i].DebtorCode);
						excelWorksheet.SetValue(i + 2, 4, list[i].Description);
						excelWorksheet.SetValue(i + 2, 5, list[i].CurrencyCode);
						excelWorksheet.SetValue(i + 2, 6, list[i].ToHomeRate.ToString("F2"));
						excelWorksheet.SetValue(i + 2, 7, list[i].ToDebtorRate.ToString("F2"));
						excelWorksheet.SetValue(i + 2, 8, list[i].PaymentMethod);
						// The ChequeNo column is always written as an empty string.
						excelWorksheet.SetValue(i + 2, 9, string.Empty);
						// PaymentAmount is written as the raw value, with no rounding or number
						// format, unlike the other amounts in this sheet.
						excelWorksheet.SetValue(i + 2, 10, list[i].PaymentAmount);
						excelWorksheet.SetValue(i + 2, 11, list[i].ToBankRate.ToString("F2"));
						excelWorksheet.SetValue(i + 2, 12, list[i].KnockOffDocumentType);
						excelWorksheet.SetValue(i + 2, 13, list[i].KnockOffDocumentNumber);
						excelWorksheet.SetValue(i + 2, 14, list[i].KnockOffAmount.ToString("F2"));
					}
					excelPackage.Save();
				}
				// Save the last export date
				ConfigurationManager.Set<AccountingConfiguration>().Configure(x => x.LastExportDate, EndDate);
				// This runs only after all five workbooks have been saved. An exception part-way
				// through leaves the old date in place, so the next run queries the same window
				// again and replaces the files already created.
				ConfigurationManager.Save();
				// Runs after the configuration is saved. The setter raises PropertyChanged, so the
				// bound view shows the new window start. EndDate then moves to the current time
				// for the next run.
				LastExportDate = EndDate;
				EndDate = DateTime.Now;
			}
		}

		/// <summary>
		/// HaveConflicts is computed from this list, so the setter raises a change notification for
		/// it too. Otherwise the bindings would go stale.
		/// </summary>
		public List<Transaction> WarningTransactions
		{
			get
			{
				return warningTransactions;
			}
			set
			{
				warningTransactions = value;
				RaisePropertyChanged(() => WarningTransactions);
				RaisePropertyChanged(() => HaveConflicts);
			}
		}

		public bool SupportSplitTransaction { get; set; }

		/// <summary>
		/// False when the list is null or empty, and true as soon as it holds one transaction.
		/// </summary>
		public bool HaveConflicts
		{
			get
			{
				return warningTransactions != null && warningTransactions.Any();
			}
		}

		/// <summary>
		/// Always true, so nothing such as an empty date window or an end date before the start
		/// blocks an export.
		/// </summary>
		private bool CanExport()
		{
			return true;
		}

		/// <summary>
		/// Returning true makes Prism reuse this instance, so the dates and the cached command
		/// survive navigation.
		/// </summary>
		public bool IsNavigationTarget(NavigationContext navigationContext)
		{
			return true;
		}

		/// <summary>
		/// Nothing is saved or reset when the view is left.
		/// </summary>
		public void OnNavigatedFrom(NavigationContext navigationContext)
		{
		}

		/// <summary>
		/// Nothing is reloaded on arrival. LastExportDate stays as read in the constructor or as
		/// set by the last Export.
		/// </summary>
		public void OnNavigatedTo(NavigationContext navigationContext)
		{
		}

		/// <summary>
		/// Backing field for LastExportDate. The constructor sets it from the configuration, and
		/// Export sets it after a successful save.
		/// </summary>
		private DateTime? lastExportDate;

		private DateTime endDate;

		/// <summary>
		/// Lazily created by ExportCommand.
		/// </summary>
		private DelegateCommand exportCommand;

		/// <summary>
		/// Backing field for WarningTransactions. HaveConflicts reads it directly.
		/// </summary>
		private List<Transaction> warningTransactions;
	}
}
