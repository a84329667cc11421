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
	// Token: 0x02000F2E RID: 3886
	public class TransactionExportVM : NotificationObject, INavigationAware
	{
		// Token: 0x17002016 RID: 8214
		// (get) Token: 0x0600CEFC RID: 52988 RVA: 0x003488C8 File Offset: 0x00346AC8
		// (set) Token: 0x0600CEFD RID: 52989 RVA: 0x003488D0 File Offset: 0x00346AD0
		[Dependency]
		public IConfigurationManager ConfigurationManager { get; set; }

		// Token: 0x17002017 RID: 8215
		// (get) Token: 0x0600CEFE RID: 52990 RVA: 0x003488D9 File Offset: 0x00346AD9
		// (set) Token: 0x0600CEFF RID: 52991 RVA: 0x003488E1 File Offset: 0x00346AE1
		[Dependency]
		public IUnityContainer Container { get; set; }

		// Token: 0x17002018 RID: 8216
		// (get) Token: 0x0600CF00 RID: 52992 RVA: 0x003488EA File Offset: 0x00346AEA
		// (set) Token: 0x0600CF01 RID: 52993 RVA: 0x003488F2 File Offset: 0x00346AF2
		[Dependency]
		public IServiceBase<ARExport> ARExports { get; set; }

		// Token: 0x17002019 RID: 8217
		// (get) Token: 0x0600CF02 RID: 52994 RVA: 0x003488FB File Offset: 0x00346AFB
		// (set) Token: 0x0600CF03 RID: 52995 RVA: 0x00348903 File Offset: 0x00346B03
		[Dependency]
		public IServiceBase<CashBookExport> CashBookExports { get; set; }

		// Token: 0x1700201A RID: 8218
		// (get) Token: 0x0600CF04 RID: 52996 RVA: 0x0034890C File Offset: 0x00346B0C
		// (set) Token: 0x0600CF05 RID: 52997 RVA: 0x00348914 File Offset: 0x00346B14
		[Dependency]
		public IServiceBase<CashBookTransactionExport> CashBookTransactionExports { get; set; }

		// Token: 0x1700201B RID: 8219
		// (get) Token: 0x0600CF06 RID: 52998 RVA: 0x0034891D File Offset: 0x00346B1D
		// (set) Token: 0x0600CF07 RID: 52999 RVA: 0x00348925 File Offset: 0x00346B25
		[Dependency]
		public IServiceBase<DetailInvoiceTransactionExport> DetailInvoiceTransactions { get; set; }

		// Token: 0x1700201C RID: 8220
		// (get) Token: 0x0600CF08 RID: 53000 RVA: 0x0034892E File Offset: 0x00346B2E
		// (set) Token: 0x0600CF09 RID: 53001 RVA: 0x00348936 File Offset: 0x00346B36
		[Dependency]
		public IServiceBase<DetailPaymentTransactionExport> DetailPaymentTransactions { get; set; }

		// Token: 0x1700201E RID: 8222
		// (get) Token: 0x0600CF14 RID: 53012 RVA: 0x0034894D File Offset: 0x00346B4D
		// (set) Token: 0x0600CF15 RID: 53013 RVA: 0x00348955 File Offset: 0x00346B55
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

		// Token: 0x1700201F RID: 8223
		// (get) Token: 0x0600CF16 RID: 53014 RVA: 0x00348985 File Offset: 0x00346B85
		// (set) Token: 0x0600CF17 RID: 53015 RVA: 0x0034898D File Offset: 0x00346B8D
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

		// Token: 0x17002020 RID: 8224
		// (get) Token: 0x0600CF18 RID: 53016 RVA: 0x00348042 File Offset: 0x00346242
		public string ViewName
		{
			get
			{
				return "Export Transactions";
			}
		}

		// Token: 0x0600CF19 RID: 53017 RVA: 0x003489BD File Offset: 0x00346BBD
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

		// Token: 0x17002021 RID: 8225
		// (get) Token: 0x0600CF1A RID: 53018 RVA: 0x003489FD File Offset: 0x00346BFD
		public ICommand ExportCommand
		{
			get
			{
				// The command is created on first access and reused after that; CanExport always
				// returns true, so the button is never disabled.
				return exportCommand ?? (exportCommand = new DelegateCommand(new Action(Export), new Func<bool>(CanExport)));
			}
		}

		// Token: 0x0600CF1B RID: 53019 RVA: 0x00348A24 File Offset: 0x00346C24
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

		// Token: 0x17002022 RID: 8226
		// (get) Token: 0x0600CF1C RID: 53020 RVA: 0x00348A64 File Offset: 0x00346C64
		// (set) Token: 0x0600CF1D RID: 53021 RVA: 0x00348A7F File Offset: 0x00346C7F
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

		// Token: 0x17002023 RID: 8227
		// (get) Token: 0x0600CF1E RID: 53022 RVA: 0x00348ABE File Offset: 0x00346CBE
		// (set) Token: 0x0600CF1F RID: 53023 RVA: 0x00348AC6 File Offset: 0x00346CC6
		public bool SupportSplitTransaction { get; set; }

		// Token: 0x17002024 RID: 8228
		// (get) Token: 0x0600CF20 RID: 53024 RVA: 0x00348ACF File Offset: 0x00346CCF
		public bool HaveConflicts
		{
			get
			{
				// A null list and an empty list both count as having no conflicts.
				return warningTransactions != null && warningTransactions.Any<Transaction>();
			}
		}

		// Token: 0x0600CF21 RID: 53025 RVA: 0x00348AA0 File Offset: 0x00346CA0
		private bool CanExport()
		{
			return true;
		}

		// Token: 0x0600CF22 RID: 53026 RVA: 0x00003099 File Offset: 0x00001299
		public bool IsNavigationTarget(NavigationContext navigationContext)
		{
			// The same instance is reused whenever navigation comes back to this view.
			return true;
		}

		// Token: 0x0600CF23 RID: 53027 RVA: 0x00006111 File Offset: 0x00004311
		public void OnNavigatedFrom(NavigationContext navigationContext)
		{
		}

		// Token: 0x0600CF24 RID: 53028 RVA: 0x00006111 File Offset: 0x00004311
		public void OnNavigatedTo(NavigationContext navigationContext)
		{
		}

		// Token: 0x04005EA2 RID: 24226
		private DateTime? lastExportDate;

		// Token: 0x04005EA3 RID: 24227
		private DateTime endDate;

		// Token: 0x04005EA4 RID: 24228
		private DelegateCommand exportCommand;

		// Token: 0x04005EA5 RID: 24229
		private List<Transaction> warningTransactions;
	}
}
