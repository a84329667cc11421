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
	public class TransactionExportVM : NotificationObject, INavigationAware
	{
		[Dependency]
		public IConfigurationManager ConfigurationManager { get; set; }

		[Dependency]
		public IUnityContainer Container { get; set; }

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

		public TransactionExportVM(IConfigurationManager configurationManager)
		{
			// The constructor reads the stored date into the field directly, so no change
			// notification is raised during construction; a null here means no export has been
			// recorded yet.
			lastExportDate = configurationManager.Set<AccountingConfiguration>().Get(x => x.LastExportDate);
			// EndDate defaults to the current moment, time of day included, and this exact value
			// is what gets stored as the next LastExportDate.
			EndDate = DateTime.Now;
		}

		public ICommand ExportCommand
		{
			get
			{
				// The command is created on first access and reused after that; CanExport always
				// returns true, so the button is never disabled.
				return exportCommand ?? (exportCommand = new DelegateCommand(new Action(Export), new Func<bool>(CanExport)));
			}
		}

		private void Export()
		{
			// A Windows Forms dialog is used from WPF. Only the chosen name matters: every other
			// workbook is written next to it, with a suffix added to its base name.
			var saveFileDialog = new System.Windows.Forms.SaveFileDialog
			{
				Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*",
				RestoreDirectory = true
			};
			// Cancelling the dialog skips every query and leaves the stored last export date
			// unchanged.
			if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// Every one of the five queries uses the same window. With no previous export, it
				// starts one year before today. Each query rebuilds this from LastExportDate and
				// EndDate, so they must stay the same for the whole method.
				var arexports = ARExports.Query(new QueryModel
				{
					StartDate = (LastExportDate ?? DateTime.Today.AddYears(-1)),
					EndDate = EndDate
				});
				// The chosen file is replaced, since the dialog has already confirmed overwriting it,
				// so the "ARInvoices" sheet is always added to a new workbook.
				File.Delete(saveFileDialog.FileName);
				using (var excelPackage = new ExcelPackage(new FileInfo(saveFileDialog.FileName)))
				{
					var excelWorksheet = excelPackage.Workbook.Worksheets.Add("ARInvoices");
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
					// Data rows start at row 2, under the header row. EPPlus rows and columns are
					// 1-based.
					var list = arexports.List.ToList();
					for (int i = 0; i < list.Count; i++)
					{
						excelWorksheet.SetValue(i + 2, 1, list[i].DocumentNumber);
						excelWorksheet.SetValue(i + 2, 2, list[i].DocumentDate);
						// The date is written as a real date value with a display format, unlike
						// the detail workbooks further down, which write it as preformatted text.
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
						// Amounts are rounded to 2 places before writing and also given a "0.00"
						// format, so the stored value matches what is displayed. For example,
						// 12.345 is stored as 12.34, because Math.Round rounds to even by default.
						excelWorksheet.SetValue(i + 2, 17, Math.Round(list[i].TaxAmount, 2));
						excelWorksheet.Cells[i + 2, 17].Style.Numberformat.Format = "0.00";
						excelWorksheet.SetValue(i + 2, 18, Math.Round(list[i].Amount, 2));
						excelWorksheet.Cells[i + 2, 18].Style.Numberformat.Format = "0.00";
						// Boolean flags are written as "T" or "F" text rather than Excel booleans.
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
				var path = Path.GetDirectoryName(saveFileDialog.FileName) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(saveFileDialog.FileName) + "-CB.xlsx";
				File.Delete(path);
				using (var excelPackage2 = new ExcelPackage(new FileInfo(path)))
				{
					var excelWorksheet2 = excelPackage2.Workbook.Worksheets.Add("CashBook");
					excelWorksheet2.SetValue(1, 1, "DocNo");
					excelWorksheet2.SetValue(1, 2, "DocDate");
					excelWorksheet2.SetValue(1, 3, "Desc");
					excelWorksheet2.SetValue(1, 4, "ReceiveFrom");
					excelWorksheet2.SetValue(1, 5, "Payment Method");
					excelWorksheet2.SetValue(1, 6, "Payment Amount");
					var list = cashBookExports.List.ToList();
					for (int j = 0; j < list.Count; j++)
					{
						excelWorksheet2.SetValue(j + 2, 1, list[j].DocumentNumber);
						excelWorksheet2.SetValue(j + 2, 2, list[j].DocumentDate);
						excelWorksheet2.Cells[j + 2, 2].Style.Numberformat.Format = "dd/MM/yy";
						excelWorksheet2.SetValue(j + 2, 3, list[j].Description);
						excelWorksheet2.SetValue(j + 2, 4, list[j].ReceiveFrom);
						excelWorksheet2.SetValue(j + 2, 5, list[j].PaymentMethod);
						excelWorksheet2.SetValue(j + 2, 6, Math.Round(list[j].PaymentAmount, 2));
						excelWorksheet2.Cells[j + 2, 6].Style.Numberformat.Format = "0.00";
					}
					excelPackage2.Save();
				}
				var cashBookTransactionExports = CashBookTransactionExports.Query(new QueryModel
				{
					StartDate = (LastExportDate ?? DateTime.Today.AddYears(-1)),
					EndDate = EndDate
				});
				// The cash book lines go to a separate "-CBTrans" workbook beside the chosen file.
				var path2 = Path.GetDirectoryName(saveFileDialog.FileName) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(saveFileDialog.FileName) + "-CBTrans.xlsx";
				File.Delete(path2);
				using (var excelPackage3 = new ExcelPackage(new FileInfo(path2)))
				{
					var excelWorksheet3 = excelPackage3.Workbook.Worksheets.Add("CashBookTrans");
					excelWorksheet3.SetValue(1, 1, "Acc. No.");
					excelWorksheet3.SetValue(1, 2, "Account Desc.");
					excelWorksheet3.SetValue(1, 3, "Description");
					excelWorksheet3.SetValue(1, 4, "Amount");
					excelWorksheet3.SetValue(1, 5, "TaxType");
					excelWorksheet3.SetValue(1, 6, "GST");
					excelWorksheet3.SetValue(1, 7, "DocNo");
					excelWorksheet3.SetValue(1, 8, "InclusiveTax");
					excelWorksheet3.SetValue(1, 9, "BeforeTaxAmount");
					var list = cashBookTransactionExports.List.ToList();
					for (int k = 0; k < list.Count; k++)
					{
						excelWorksheet3.SetValue(k + 2, 1, list[k].AccountNumber);
						excelWorksheet3.SetValue(k + 2, 2, list[k].AccountDescription);
						excelWorksheet3.SetValue(k + 2, 3, list[k].Description);
						excelWorksheet3.SetValue(k + 2, 4, Math.Round(list[k].Amount, 2));
						excelWorksheet3.Cells[k + 2, 4].Style.Numberformat.Format = "0.00";
						excelWorksheet3.SetValue(k + 2, 5, list[k].TaxType);
						excelWorksheet3.SetValue(k + 2, 6, Math.Round(list[k].GST, 2));
						excelWorksheet3.Cells[k + 2, 6].Style.Numberformat.Format = "0.00";
						excelWorksheet3.SetValue(k + 2, 7, list[k].DocumentNumber);
						excelWorksheet3.SetValue(k + 2, 8, list[k].InclusiveTax ? "T" : "F");
						excelWorksheet3.SetValue(k + 2, 9, Math.Round(list[k].BeforeTaxAmount, 2));
						excelWorksheet3.Cells[k + 2, 9].Style.Numberformat.Format = "0.00";
					}
					excelPackage3.Save();
				}
				var ardetailInvoice = DetailInvoiceTransactions.Query(new QueryModel
				{
					StartDate = (LastExportDate ?? DateTime.Today.AddYears(-1)),
					EndDate = EndDate
				});
				// The invoice detail goes to a separate "-ARInvoiceDetail" workbook beside the
				// chosen file.
				var path3 = Path.GetDirectoryName(saveFileDialog.FileName) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(saveFileDialog.FileName) + "-ARInvoiceDetail.xlsx";
				File.Delete(path3);
				using (var excelPackage4 = new ExcelPackage(new FileInfo(path3)))
				{
					var excelWorksheet = excelPackage4.Workbook.Worksheets.Add("AR Invoice");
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
					for (int l = 0; l < list.Count; l++)
					{
						excelWorksheet.SetValue(l + 2, 1, list[l].DocumentNumber);
						// In this workbook and the payment one, dates and rates are written as
						// formatted strings, so Excel treats them as text, not numbers. "F2" uses
						// the current culture's decimal separator.
						excelWorksheet.SetValue(l + 2, 2, list[l].DocumentDate.ToString("dd/MM/yy"));
						excelWorksheet.SetValue(l + 2, 3, list[l].DebtorCode);
						excelWorksheet.SetValue(l + 2, 4, list[l].JournalType);
						excelWorksheet.SetValue(l + 2, 5, list[l].DisplayTerm);
						excelWorksheet.SetValue(l + 2, 6, list[l].Description);
						excelWorksheet.SetValue(l + 2, 7, list[l].CurrencyCode);
						excelWorksheet.SetValue(l + 2, 8, list[l].CurrencyRate);
						excelWorksheet.SetValue(l + 2, 9, list[l].InclusiveTax ? "T" : "F");
						excelWorksheet.SetValue(l + 2, 10, list[l].AccountNumber);
						excelWorksheet.SetValue(l + 2, 11, list[l].ToAccountRate.ToString("F2"));
						excelWorksheet.SetValue(l + 2, 12, list[l].DetailDescription);
						excelWorksheet.SetValue(l + 2, 13, list[l].TaxType);
						excelWorksheet.SetValue(l + 2, 14, list[l].TaxableAmount.ToString("F2"));
						excelWorksheet.SetValue(l + 2, 15, list[l].TaxAdjustment.ToString("F2"));
						excelWorksheet.SetValue(l + 2, 16, list[l].Amount.ToString("F2"));
					}
					excelPackage4.Save();
				}
				var ardetailPayment = DetailPaymentTransactions.Query(new QueryModel
				{
					StartDate = (LastExportDate ?? DateTime.Today.AddYears(-1)),
					EndDate = EndDate
				});
				var path4 = Path.GetDirectoryName(saveFileDialog.FileName) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(saveFileDialog.FileName) + "-ARPaymentDetail.xlsx";
				File.Delete(path4);
				using (var excelPackage5 = new ExcelPackage(new FileInfo(path4)))
				{
					var excelWorksheet = excelPackage5.Workbook.Worksheets.Add("AR Payment");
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
					for (int m = 0; m < list.Count; m++)
					{
						excelWorksheet.SetValue(m + 2, 1, list[m].DocumentNumber);
						// The date is written as dd/MM/yy text, so the value written does not
						// depend on the cell's format.
						excelWorksheet.SetValue(m + 2, 2, list[m].DocumentDate.ToString("dd/MM/yy"));
						excelWorksheet.SetValue(m + 2, 3, list[m].DebtorCode);
						excelWorksheet.SetValue(m + 2, 4, list[m].Description);
						excelWorksheet.SetValue(m + 2, 5, list[m].CurrencyCode);
						excelWorksheet.SetValue(m + 2, 6, list[m].ToHomeRate.ToString("F2"));
						excelWorksheet.SetValue(m + 2, 7, list[m].ToDebtorRate.ToString("F2"));
						excelWorksheet.SetValue(m + 2, 8, list[m].PaymentMethod);
						// The ChequeNo column is always written empty.
						excelWorksheet.SetValue(m + 2, 9, string.Empty);
						// PaymentAmount is written as a raw number with no rounding or format,
						// unlike the other amounts in this workbook.
						excelWorksheet.SetValue(m + 2, 10, list[m].PaymentAmount);
						excelWorksheet.SetValue(m + 2, 11, list[m].ToBankRate.ToString("F2"));
						excelWorksheet.SetValue(m + 2, 12, list[m].KnockOffDocumentType);
						excelWorksheet.SetValue(m + 2, 13, list[m].KnockOffDocumentNumber);
						excelWorksheet.SetValue(m + 2, 14, list[m].KnockOffAmount.ToString("F2"));
					}
					excelPackage5.Save();
				}
				// Save the last export date
				ConfigurationManager.Set<AccountingConfiguration>().Configure(x => x.LastExportDate, EndDate);
				// This runs only after all five workbooks have been saved. An exception part-way
				// through leaves the old date in place, so the next run queries the same window
				// again and replaces the files already created.
				ConfigurationManager.Save();
				LastExportDate = EndDate;
				EndDate = DateTime.Now;
			}
		}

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
				// HaveConflicts is computed from this list, so its change is raised together with
				// it.
				RaisePropertyChanged(() => HaveConflicts);
			}
		}

		public bool SupportSplitTransaction { get; set; }

		public bool HaveConflicts
		{
			get
			{
				// A null list and an empty list both count as having no conflicts.
				return warningTransactions != null && warningTransactions.Any<Transaction>();
			}
		}

		private bool CanExport()
		{
			return true;
		}

		public bool IsNavigationTarget(NavigationContext navigationContext)
		{
			// The same instance is reused whenever navigation comes back to this view.
			return true;
		}

		public void OnNavigatedFrom(NavigationContext navigationContext)
		{
		}

		public void OnNavigatedTo(NavigationContext navigationContext)
		{
		}

		private DateTime? lastExportDate;

		private DateTime endDate;

		private DelegateCommand exportCommand;

		private List<Transaction> warningTransactions;
	}
}
