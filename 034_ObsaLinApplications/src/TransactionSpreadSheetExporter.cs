/*
 * Groups transactions into lists keyed by their Account, keeping the order they arrive in. Export
 * opens an ExcelPackage on the given file, disposes it and returns null.
 */
using Grassland.Enterprise.Business.Accounting;
using OfficeOpenXml;
using System.Collections.Generic;
using System.IO;

namespace ObsaLin.Applications
{
	public class TransactionSpreadSheetExporter
	{
		public void AddTransactions(List<Transaction> transactions)
		{
			transactions.ForEach(x => AddTransaction(x));
		}

		public void AddTransaction(Transaction transaction)
		{
			// Keys compare by Account's equality, so equal accounts share one list, and the first
			// transaction for an account creates it.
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

		public string Export(FileInfo excelFile)
		{
			using (var excelPackage = new ExcelPackage(excelFile))
			{
			}
			return null;
		}

		public Dictionary<Account, List<Transaction>> IndexedTransactions = new Dictionary<Account, List<Transaction>>();
	}
}
