using Grassland.Enterprise.Business.Accounting;
using OfficeOpenXml;
using System.Collections.Generic;
using System.IO;

namespace ObsaLin.Applications
{
	// Token: 0x02000F2D RID: 3885
	public class TransactionSpreadSheetExporter
	{
		// Token: 0x0600CEF8 RID: 52984 RVA: 0x00348866 File Offset: 0x00346A66
		public void AddTransactions(List<Transaction> transactions)
		{
			// Transactions are added in list order, so within each account they keep the order in
			// which they were passed in.
			transactions.ForEach(x => AddTransaction(x));
		}

		// Token: 0x0600CEF9 RID: 52985 RVA: 0x00348894 File Offset: 0x00346A94
		public void AddTransaction(Transaction transaction)
		{
			// Transactions are grouped by Account using the dictionary's equality for that type,
			// and each account's list grows in the order transactions arrive.
			if (IndexedTransactions.ContainsKey(transaction.Account))
			{
				IndexedTransactions[transaction.Account].Add(transaction);
				return;
			}
			IndexedTransactions.Add(transaction.Account, new List<Transaction>
			{
				transaction
			});
		}

		// Token: 0x0600CEFA RID: 52986 RVA: 0x0034893C File Offset: 0x00346B3C
		public string Export(FileInfo excelFile)
		{
			string result;
			// The package is opened and disposed without Save being called, so the file is not
			// written; the method always returns null.
			using (var excelPackage = new ExcelPackage(excelFile))
			{
			}
			result = null;
			return result;
		}

		// Token: 0x04005EA1 RID: 24225
		public Dictionary<Account, List<Transaction>> IndexedTransactions = new Dictionary<Account, List<Transaction>>();
	}
}
