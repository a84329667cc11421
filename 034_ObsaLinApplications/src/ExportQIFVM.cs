/*
 * Builds an accounting export from the configured account mappings and writes it as QIF, either as
 * one file or as a folder with one file per account. Export reads the AccountNames list from
 * configuration and copies each mapping, keyed by item type and debit or credit side, onto a new
 * integration object; sections for CRM and ERP features are mapped only when their feature flags
 * are on. It then loads each enabled record set through a shared filter string built from
 * LastExportDate and passes each list to the integration's matching Process method. The output
 * mode depends on the bundle field, which OnNavigatedTo sets. When the output is written, the
 * export start time is saved to configuration and becomes the lower bound for the next run, and
 * warning transactions from the integration are exposed for binding through WarningTransactions
 * and HaveConflicts.
 */
using System.Linq;
using Microsoft.Practices.Unity;

namespace ObsaLin.Applications
{
	public class ExportQIFVM : Microsoft.Practices.Prism.ViewModel.NotificationObject , Microsoft.Practices.Prism.Regions.INavigationAware
	{
		/// <summary>
		/// Unity sets these injected properties after the constructor has run, so the constructor
		/// cannot use ConfigurationManager and takes its own parameter instead.
		/// </summary>
		[Dependency]
		public Grassland.Foundation.IConfigurationManager ConfigurationManager
		{
			get;
			set;
		}
		[Dependency]
		public IUnityContainer Container
		{
			get;
			set;
		}
		/// <summary>
		/// Export enumerates this service to build one account per payment method that has its own
		/// mapping.
		/// </summary>
		[Dependency]
		public Grassland.Foundation.IServiceBase<Grassland.Enterprise.Domain.PaymentMethod> PaymentMethods
		{
			get;
			set;
		}
		/// <summary>
		/// The constructor assigns this field directly, so no change notification is raised while
		/// the object is being built.
		/// </summary>
		private System.Nullable<System.DateTime> lastExportDate;
		/// <summary>
		/// Null means no export has been recorded yet, and Export then loads records without any
		/// date condition.
		/// </summary>
		[System.ComponentModel.DataAnnotations.UIHint("DateTime")]
		public System.Nullable<System.DateTime> LastExportDate
		{
			get
			{
				return lastExportDate;
			}
			set
			{
				lastExportDate = value;
				this.RaisePropertyChanged(() => this.LastExportDate);
			}
		}

		public string ViewName
		{
			get
			{
				return "Export QIF";
			}
		}
		/// <summary>
		/// Loads the stored last export date through the parameter, because the injected
		/// ConfigurationManager property is not yet set at this point.
		/// </summary>
		public ExportQIFVM(Grassland.Foundation.IConfigurationManager configurationManager)
		{
			lastExportDate = configurationManager.Set<Grassland.Enterprise.Common.AccountingConfiguration>().Get(x => x.LastExportDate);
		}
		/// <summary>
		/// Created on first access and then reused. CanExport returns true, so the command is never
		/// disabled.
		/// </summary>
		private Grassland.Infrastructure.DelegateCommand exportCommand;
		public System.Windows.Input.ICommand ExportCommand
		{
			get
			{
				return exportCommand ?? (exportCommand = new Grassland.Infrastructure.DelegateCommand(Export, CanExport));
			}
		}
		private void Export()
		{
			// With no mappings configured, Export returns before any query runs, so the stored
			// export date stays unchanged.
			System.Collections.Generic.List<Grassland.Enterprise.Common.AccountName> accountNames = ConfigurationManager.Set<Grassland.Enterprise.Common.AccountingConfiguration>().Get(x => x.AccountNames);
			if (accountNames == null)
			{
				return;
			}
			// A new integration on each run keeps mappings and processed transactions from one
			// export out of the next.
			Grassland.Enterprise.Business.AccountingIntegration integration = new Grassland.Enterprise.Business.AccountingIntegration();
			integration.LastExport = LastExportDate;
			integration.SplitTransaction = SupportSplitTransaction;
			// Each lookup below uses the three-argument retrieveAccount, which only matches
			// general mappings with PayLoadId 0. A missing mapping leaves that integration
			// property unset.
			Grassland.Enterprise.Common.AccountName cashSalesBillDebitAccountName = retrieveAccount(accountNames, Grassland.Enterprise.Common.AccountItemType.CashBill, Grassland.Enterprise.Common.DebitCredit.Debit);
			if (cashSalesBillDebitAccountName != null)
			{
				integration.CashBillDebit = new Grassland.Enterprise.Business.Accounting.Account()
				{
					Name = cashSalesBillDebitAccountName.Name,
					Negative = cashSalesBillDebitAccountName.Negative,
					Type = Grassland.Enterprise.Business.Accounting.AccountType.Others
				};
			}
			Grassland.Enterprise.Common.AccountName cashSalesBillCreditAccountName = retrieveAccount(accountNames, Grassland.Enterprise.Common.AccountItemType.CashBill, Grassland.Enterprise.Common.DebitCredit.Credit);
			if (cashSalesBillCreditAccountName != null)
			{
				integration.CashBillCredit = new Grassland.Enterprise.Business.Accounting.Account()
				{
					Name = cashSalesBillCreditAccountName.Name,
					Negative = cashSalesBillCreditAccountName.Negative,
					Type = Grassland.Enterprise.Business.Accounting.AccountType.Others
				};
			}
			Grassland.Enterprise.Common.AccountName invoiceDebitAccountName = retrieveAccount(accountNames, Grassland.Enterprise.Common.AccountItemType.Invoice, Grassland.Enterprise.Common.DebitCredit.Debit);
			if (invoiceDebitAccountName != null)
			{
				integration.InvoiceDebit = new Grassland.Enterprise.Business.Accounting.Account()
				{
					Name = invoiceDebitAccountName.Name,
					Negative = invoiceDebitAccountName.Negative,
					Type = Grassland.Enterprise.Business.Accounting.AccountType.Others
				};
			}
			Grassland.Enterprise.Common.AccountName invoiceCreditAccountName = retrieveAccount(accountNames, Grassland.Enterprise.Common.AccountItemType.Invoice, Grassland.Enterprise.Common.DebitCredit.Credit);
			if (invoiceCreditAccountName != null)
			{
				integration.InvoiceCredit = new Grassland.Enterprise.Business.Accounting.Account()
				{
					Name = invoiceCreditAccountName.Name,
					Negative = invoiceCreditAccountName.Negative,
					Type = Grassland.Enterprise.Business.Accounting.AccountType.Others
				};
			}
			// Receipt credit is the one sales-side account typed Customer; its debit counterpart
			// below is typed Others.
			Grassland.Enterprise.Common.AccountName receiptCreditAccountName = retrieveAccount(accountNames, Grassland.Enterprise.Common.AccountItemType.Receipt, Grassland.Enterprise.Common.DebitCredit.Credit);
			if (receiptCreditAccountName != null)
			{
				integration.ReceiptCredit = new Grassland.Enterprise.Business.Accounting.Account()
				{
					Name = receiptCreditAccountName.Name,
					Negative = receiptCreditAccountName.Negative,
					Type = Grassland.Enterprise.Business.Accounting.AccountType.Customer
				};
			}
			Grassland.Enterprise.Common.AccountName receiptDebitAccountName = retrieveAccount(accountNames, Grassland.Enterprise.Common.AccountItemType.Receipt, Grassland.Enterprise.Common.DebitCredit.Debit);
			if (receiptDebitAccountName != null)
			{
				integration.ReceiptDebit = new Grassland.Enterprise.Business.Accounting.Account()
				{
					Name = receiptDebitAccountName.Name,
					Negative = receiptDebitAccountName.Negative,
					Type = Grassland.Enterprise.Business.Accounting.AccountType.Others
				};
			}
			// The same CreditNote flag also decides below whether credit notes are queried, so
			// accounts and records are enabled together.
			if (ConfigurationManager.Set<ObsaLin.Common.CRMConfiguration>().Get(x => x.CreditNote.Enable))
			{
				Grassland.Enterprise.Common.AccountName creditNoteDebitAccountName = retrieveAccount(accountNames, Grassland.Enterprise.Common.AccountItemType.CreditNote, Grassland.Enterprise.Common.DebitCredit.Debit);
				if (creditNoteDebitAccountName != null)
				{
					integration.CreditNoteDebit = new Grassland.Enterprise.Business.Accounting.Account()
					{
						Name = creditNoteDebitAccountName.Name,
						Negative = creditNoteDebitAccountName.Negative,
						Type = Grassland.Enterprise.Business.Accounting.AccountType.Others
					};
				}
				Grassland.Enterprise.Common.AccountName creditNoteCreditAccountName = retrieveAccount(accountNames, Grassland.Enterprise.Common.AccountItemType.CreditNote, Grassland.Enterprise.Common.DebitCredit.Credit);
				if (creditNoteCreditAccountName != null)
				{
					integration.CreditNoteCredit = new Grassland.Enterprise.Business.Accounting.Account()
					{
						Name = creditNoteCreditAccountName.Name,
						Negative = creditNoteCreditAccountName.Negative,
						Type = Grassland.Enterprise.Business.Accounting.AccountType.Others
					};
				}
			}
			if (ConfigurationManager.Set<ObsaLin.Common.CRMConfiguration>().Get(x => x.Retail.Enable))
			{
				Grassland.Enterprise.Common.AccountName retailDebitAccountName = retrieveAccount(accountNames, Grassland.Enterprise.Common.AccountItemType.Retail, Grassland.Enterprise.Common.DebitCredit.Debit);
				if (retailDebitAccountName != null)
				{
					integration.RetailDebit = new Grassland.Enterprise.Business.Accounting.Account()
					{
						Name = retailDebitAccountName.Name,
						Negative = retailDebitAccountName.Negative,
						Type = Grassland.Enterprise.Business.Accounting.AccountType.Others
					};
				}
				Grassland.Enterprise.Common.AccountName retailCreditAccountName = retrieveAccount(accountNames, Grassland.Enterprise.Common.AccountItemType.Retail, Grassland.Enterprise.Common.DebitCredit.Credit);
				if (retailCreditAccountName != null)
				{
					integration.RetailCredit = new Grassland.Enterprise.Business.Accounting.Account()
					{
						Name = retailCreditAccountName.Name,
						Negative = retailCreditAccountName.Negative,
						Type = Grassland.Enterprise.Business.Accounting.AccountType.Others
					};
				}
			}
			// Purchasing and purchase payment accounts are typed Supplier, unlike the sales-side
			// accounts.
			if (ConfigurationManager.Set<GarbeZo.Common.ERPConfiguration>().Get(x => x.Purchasing.Enable))
			{
				Grassland.Enterprise.Common.AccountName purchaseOrderDebitAccountName = retrieveAccount(accountNames, Grassland.Enterprise.Common.AccountItemType.PurchaseOrder, Grassland.Enterprise.Common.DebitCredit.Debit);
				if (purchaseOrderDebitAccountName != null)
				{
					integration.PurchaseOrderDebit = new Grassland.Enterprise.Business.Accounting.Account()
					{
						Name = retrieveAccount(accountNames, Grassland.Enterprise.Common.AccountItemType.PurchaseOrder, Grassland.Enterprise.Common.DebitCredit.Debit).Name,
						Negative = retrieveAccount(accountNames, Grassland.Enterprise.Common.AccountItemType.PurchaseOrder, Grassland.Enterprise.Common.DebitCredit.Debit).Negative,
						Type = Grassland.Enterprise.Business.Accounting.AccountType.Supplier
					};
				}
				Grassland.Enterprise.Common.AccountName purchaseOrderCreditAccountName = retrieveAccount(accountNames, Grassland.Enterprise.Common.AccountItemType.PurchaseOrder, Grassland.Enterprise.Common.DebitCredit.Credit);
				if (purchaseOrderCreditAccountName != null)
				{
					integration.PurchaseOrderCredit = new Grassland.Enterprise.Business.Accounting.Account()
					{
						Name = purchaseOrderCreditAccountName.Name,
						Negative = purchaseOrderCreditAccountName.Negative,
						Type = Grassland.Enterprise.Business.Accounting.AccountType.Supplier
					};
				}
			}
			if (ConfigurationManager.Set<GarbeZo.Common.ERPConfiguration>().Get(x => x.PurchasePayment.Enable))
			{
				Grassland.Enterprise.Common.AccountName paymentDebitAccountName = retrieveAccount(accountNames, Grassland.Enterprise.Common.AccountItemType.Payment, Grassland.Enterprise.Common.DebitCredit.Debit);
				if (paymentDebitAccountName != null)
				{
					integration.PaymentDebit = new Grassland.Enterprise.Business.Accounting.Account()
					{
						Name = paymentDebitAccountName.Name,
						Negative = paymentDebitAccountName.Negative,
						Type = Grassland.Enterprise.Business.Accounting.AccountType.Supplier
					};
				}
				Grassland.Enterprise.Common.AccountName paymentCreditAccountName = retrieveAccount(accountNames, Grassland.Enterprise.Common.AccountItemType.Payment, Grassland.Enterprise.Common.DebitCredit.Credit);
				if (paymentCreditAccountName != null)
				{
					integration.PaymentCredit = new Grassland.Enterprise.Business.Accounting.Account()
					{
						Name = paymentCreditAccountName.Name,
						Negative = paymentCreditAccountName.Negative,
						Type = Grassland.Enterprise.Business.Accounting.AccountType.Supplier
					};
				}
			}
			// Only debit mappings are read for inventory: one for inventory and one for cost of
			// goods sold.
			if (ConfigurationManager.Set<ObsaLin.Common.CRMConfiguration>().Get(x => x.Inventory.Enable))
			{
				Grassland.Enterprise.Common.AccountName inventoryDebitAccountName = retrieveAccount(accountNames, Grassland.Enterprise.Common.AccountItemType.Inventory, Grassland.Enterprise.Common.DebitCredit.Debit);
				if (inventoryDebitAccountName != null)
				{
					integration.InventoryDebit = new Grassland.Enterprise.Business.Accounting.Account()
					{
						Name = inventoryDebitAccountName.Name,
						Negative = inventoryDebitAccountName.Negative,
						Type = Grassland.Enterprise.Business.Accounting.AccountType.Others
					};
				}
				Grassland.Enterprise.Common.AccountName costOfGoodsSoldDebitAccountName = retrieveAccount(accountNames, Grassland.Enterprise.Common.AccountItemType.CostOfGoodsSold, Grassland.Enterprise.Common.DebitCredit.Debit);
				if (costOfGoodsSoldDebitAccountName != null)
				{
					integration.CostOfGoodsSoldDebit = new Grassland.Enterprise.Business.Accounting.Account()
					{
						Name = costOfGoodsSoldDebitAccountName.Name,
						Negative = costOfGoodsSoldDebitAccountName.Negative,
						Type = Grassland.Enterprise.Business.Accounting.AccountType.Others
					};
				}
			}
			// Taken before any query runs and stored only after a successful write, so it marks
			// the start of this run.
			System.DateTime exportTime = System.DateTime.Now;
			// Stays null when there is no previous export. The stock transaction block later
			// appends to it.
			System.String filter = null;
			if (LastExportDate.HasValue)
			{
				// The bound has minute precision. If the last export ran at 10:15:40, the bound is
				// 10:15, so a record updated at 10:15:20 before that export matches again.
				filter = string.Format("it.Audit.UpdatedDate > DATETIME'{0:yyyy-MM-dd HH:mm}'", LastExportDate);
			}
			// Every TaxCharge mapping is included whatever its side or PayLoadId. Each becomes a
			// Supplier account that carries its TypeName as Payload.
			integration.TaxAccounts =
				retrieveTaxAccounts(accountNames).Select(x => new Grassland.Enterprise.Business.Accounting.Account()
			{
				Name = x.Name,
				Type = Grassland.Enterprise.Business.Accounting.AccountType.Supplier,
				Payload = x.TypeName
			}).ToList();
			// Invoices are processed before the payment method accounts are assigned. Only
			// receipts are processed after that assignment.
			System.Collections.Generic.IEnumerable<Grassland.Enterprise.Domain.Invoice> invoices = Container.Resolve<Grassland.Foundation.IServiceBase<Grassland.Enterprise.Domain.Invoice>>().GetCollection(query: filter);
			integration.ProcessInvoices(invoices.ToList());
			System.Collections.Generic.IEnumerable<Grassland.Enterprise.Domain.Receipt> receipts = Container.Resolve<Grassland.Foundation.IServiceBase<Grassland.Enterprise.Domain.Receipt>>().GetCollection(query: filter);
			// Each payment method is looked up by its Id as a Debit mapping. The projection reads
			// Name and PayLoadId from the result, so payment methods without a mapping are
			// skipped. This list is assigned before ProcessReceipts runs below.
			integration.PaymentMethodAccount = PaymentMethods.GetCollection().Select(x =>  retrieveAccount(accountNames, Grassland.Enterprise.Common.AccountItemType.PaymentMethod, Grassland.Enterprise.Common.DebitCredit.Debit, x.Id)).Where(x => x != null).Select(x => new Grassland.Enterprise.Business.Accounting.Account()
				{
					Name = x.Name,
					Type = Grassland.Enterprise.Business.Accounting.AccountType.Others,
					PayloadId = x.PayLoadId
				}
				).ToList();
			integration.ProcessReceipts(receipts.ToList());
			// Each record query checks the same flag that controlled its account mapping above.
			if (ConfigurationManager.Set<ObsaLin.Common.CRMConfiguration>().Get(x => x.CreditNote.Enable))
			{
				System.Collections.Generic.IEnumerable<Grassland.Enterprise.Domain.CreditNote> creditNotes = Container.Resolve<Grassland.Foundation.IServiceBase<Grassland.Enterprise.Domain.CreditNote>>().GetCollection(query: filter);
				integration.ProcessCreditNote(creditNotes.ToList());
			}
			if (ConfigurationManager.Set<ObsaLin.Common.CRMConfiguration>().Get(x => x.Retail.Enable))
			{
				System.Collections.Generic.IEnumerable<Grassland.Enterprise.Domain.SalesBill> salesBills = Container.Resolve<Grassland.Foundation.IServiceBase<Grassland.Enterprise.Domain.SalesBill>>().GetCollection(query: filter);
				integration.ProcessRetailSalesBill(salesBills.ToList());
			}
			if (ConfigurationManager.Set<GarbeZo.Common.ERPConfiguration>().Get(x => x.Purchasing.Enable))
			{
				System.Collections.Generic.IEnumerable<Grassland.Enterprise.Domain.PurchaseOrder> purchaseOrders = Container.Resolve<Grassland.Foundation.IServiceBase<Grassland.Enterprise.Domain.PurchaseOrder>>().GetCollection(query: filter);
				integration.ProcessPurchaseOrder(purchaseOrders.ToList());
			}
			if (ConfigurationManager.Set<GarbeZo.Common.ERPConfiguration>().Get(x => x.PurchasePayment.Enable))
			{
				System.Collections.Generic.IEnumerable<Grassland.Enterprise.Domain.Payment> payments = Container.Resolve<Grassland.Foundation.IServiceBase<Grassland.Enterprise.Domain.Payment>>().GetCollection(query: filter);
				integration.ProcessPayment(payments.ToList());
			}
			if (ConfigurationManager.Set<ObsaLin.Common.CRMConfiguration>().Get(x => x.Inventory.Enable))
			{
				// Stock transactions are exported only when quantity is not kept on the product and stock
				// transactions are recorded. Otherwise the inventory accounts mapped above are set
				// but receive no data.
				if (ConfigurationManager.Set<GarbeZo.Common.ERPConfiguration>().Get(x => x.Inventory.QuantityStoring) != GarbeZo.Common.StockQuantityStoring.Product)
				{
					// This block must stay after every other query, because it changes the shared
					// filter string in place.
					if (ConfigurationManager.Set<GarbeZo.Common.ERPConfiguration>().Get(x => x.Inventory.RecordStockTransaction))
					{
						// With a previous export, filter already holds the date clause, so " AND "
						// joins the two. Without one, filter is null, and C# concatenation treats
						// null as empty, so the result is just the type clause.
						if (LastExportDate.HasValue)
						{
							filter += " AND ";
						}
						// The enum member names are placed into the query text as written,
						// limiting the results to Sales and Return transactions.
						filter += string.Format("(it.TransactionType = {0} OR it.TransactionType = {1})", "Grassland.Enterprise.Domain.StockTransactionType.Sales", "Grassland.Enterprise.Domain.StockTransactionType.Return");
						System.Collections.Generic.IEnumerable<Grassland.Enterprise.Domain.StockTransaction> stockTrans =
							Container.Resolve<Grassland.Foundation.IServiceBase<Grassland.Enterprise.Domain.StockTransaction>>().GetCollection(query: filter);
						integration.ProcessStockTransactions(stockTrans.ToList());
					}
				}
			}
			System.Boolean exported;
			// bundle chooses between one combined file and a folder of per-account files. Both
			// helpers return true only when the user confirms the dialog.
			if (bundle)
			{
				exported = exportBundleQIF(integration);
			}
			else
			{
				exported = exportSingleQIF(integration);
			}
			// Warnings are published even when the user cancels the dialog, so conflicts can be
			// reviewed without saving anything.
			WarningTransactions = integration.WarningTransactions;
			// The stored date becomes the lower bound of the filter on the next run. Records
			// updated after the queries started are picked up next time. The date is saved only
			// when the output step wrote its files.
			if (exported)
			{
				ConfigurationManager.Set<Grassland.Enterprise.Common.AccountingConfiguration>().Configure(x => x.LastExportDate, exportTime);
				ConfigurationManager.Save();
				LastExportDate = exportTime;
			}
		}
		/// <summary>
		/// Shows a save dialog on the desktop with a name made from the current time, then writes
		/// the combined OutputQif text. WriteAllText replaces an existing file with the same path.
		/// </summary>
		private System.Boolean exportSingleQIF(Grassland.Enterprise.Business.AccountingIntegration integration)
		{
			System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			saveFileDialog.Filter = "QIF files (*.qif)|*.qif|All files (*.*)|*.*";
			// The name has no extension. With FilterIndex 1 and the dialog's default AddExtension
			// behaviour, ".qif" is added to the name.
			saveFileDialog.FileName = System.DateTime.Now.ToString("yyMMddHHmm");
			saveFileDialog.FilterIndex = 1;
			saveFileDialog.RestoreDirectory = true;
			System.String desktopPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
			saveFileDialog.InitialDirectory = desktopPath;
			var result = saveFileDialog.ShowDialog();
			if (result == System.Windows.Forms.DialogResult.OK)
			{
				System.IO.File.WriteAllText(saveFileDialog.FileName, integration.OutputQif());
			}
			return result == System.Windows.Forms.DialogResult.OK;
		}
		/// <summary>
		/// Asks for a parent folder, starting at the desktop, then writes each account's QIF text
		/// from OutputQifs into a subfolder named after the current time.
		/// </summary>
		private System.Boolean exportBundleQIF(Grassland.Enterprise.Business.AccountingIntegration integration)
		{
			System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			folderBrowserDialog.RootFolder = System.Environment.SpecialFolder.DesktopDirectory;
			var result = folderBrowserDialog.ShowDialog();
			if (result == System.Windows.Forms.DialogResult.OK)
			{
				// The name has minute precision, so a second bundle export in the same minute
				// reuses the same folder and overwrites files that have the same name.
				System.String targetPath = System.DateTime.Now.ToString("yyMMddHHmm");
				System.String fullTargetPath = System.IO.Path.Combine(folderBrowserDialog.SelectedPath, targetPath);
				if (!System.IO.Directory.Exists(fullTargetPath))
				{
					System.IO.Directory.CreateDirectory(fullTargetPath);
				}
				System.Collections.Generic.List<System.Tuple<Grassland.Enterprise.Business.Accounting.Account, System.String>> outputs =
					integration.OutputQifs();
				foreach (var qif in outputs)
				{

					// Colons are removed because Windows does not allow them in file names. For
					// example, "Sales:Cash" becomes "SalesCash.qif", and two names that match
					// after removal write to the same file.
					System.IO.File.WriteAllText(System.IO.Path.Combine(fullTargetPath, qif.Item1.Name.Replace(":", "") + ".qif"), qif.Item2);
				}
			}
			return result == System.Windows.Forms.DialogResult.OK;
		}
		/// <summary>
		/// Holds the integration's warning transactions from the most recent Export, or null before
		/// the first run.
		/// </summary>
		private System.Collections.Generic.List<Grassland.Enterprise.Business.Accounting.Transaction> warningTransactions;
		public System.Collections.Generic.List<Grassland.Enterprise.Business.Accounting.Transaction> WarningTransactions
		{
			get
			{
				return warningTransactions;
			}
			set
			{
				warningTransactions = value;
				this.RaisePropertyChanged(() => this.WarningTransactions);
				// HaveConflicts is computed from this list, so its change notification is raised
				// here.
				this.RaisePropertyChanged(() => this.HaveConflicts);
			}
		}
		public System.Boolean HaveConflicts
		{
			get
			{
				// Both null and an empty list count as having no conflicts.
				return warningTransactions != null && warningTransactions.Any();
			}
		}
		/// <summary>
		/// Copied onto the integration at the start of each Export, so a change takes effect on the
		/// next run.
		/// </summary>
		public System.Boolean SupportSplitTransaction
		{
			get;
			set;
		}
	  
		private System.Boolean CanExport()
		{
			return true;
		}
		/// <summary>
		/// Finds the general mapping for a type and side, which is the one with PayLoadId 0.
		/// SingleOrDefault returns null when nothing matches and throws InvalidOperationException
		/// when more than one mapping matches.
		/// </summary>
		private Grassland.Enterprise.Common.AccountName retrieveAccount(System.Collections.Generic.List<Grassland.Enterprise.Common.AccountName> accountNames, Grassland.Enterprise.Common.AccountItemType type, Grassland.Enterprise.Common.DebitCredit entry)
		{
			return accountNames.SingleOrDefault(x => x.Type == type && x.Entry == entry && x.PayLoadId == 0);
		}
		/// <summary>
		/// Same lookup for one specific payload id. Export uses it with each payment method's Id,
		/// and the same rule applies: no match gives null, duplicates throw.
		/// </summary>
		private Grassland.Enterprise.Common.AccountName retrieveAccount(System.Collections.Generic.List<Grassland.Enterprise.Common.AccountName> accountNames, Grassland.Enterprise.Common.AccountItemType type, Grassland.Enterprise.Common.DebitCredit entry, System.Int32 payLoadId)
		{
			return accountNames.SingleOrDefault(x => x.Type == type && x.Entry == entry && x.PayLoadId == payLoadId);
		}
		/// <summary>
		/// Filters on type alone, so debit and credit tax entries and any payload id all end up in
		/// the tax account list.
		/// </summary>
		private System.Collections.Generic.List<Grassland.Enterprise.Common.AccountName> retrieveTaxAccounts(System.Collections.Generic.List<Grassland.Enterprise.Common.AccountName> accountNames)
		{
			return accountNames.Where(x => x.Type == Grassland.Enterprise.Common.AccountItemType.TaxCharge).ToList();
		}

		/// <summary>
		/// Returning true makes Prism reuse this instance for each navigation to the view instead
		/// of creating a new one.
		/// </summary>
		public System.Boolean IsNavigationTarget(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
		{
			return true;
		}
		/// <summary>
		/// Only OnNavigatedTo sets this, and only to true. Nothing in the class sets it back to
		/// false, and the instance is reused, so bundle mode stays on for later navigations.
		/// </summary>
		private System.Boolean bundle;
		public void OnNavigatedFrom(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
		{

		}
		public void OnNavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
		{
			// Any non-empty value turns bundle mode on. For example, a "bundle" value of "false"
			// still sets it to true.
			if (navigationContext != null && !string.IsNullOrEmpty(navigationContext.Parameters["bundle"]))
			{
				bundle = true;
			}
		}
	}
}
