using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Grassland.Enterprise.Business.Accounting
{
    /// <summary>
    /// Writes transactions as QIF (Quicken Interchange Format): per account an !Account block and
    /// its register under !Type, each transaction a record of D(ate), T(otal), N(umber), P(ayee),
    /// L[transfer account] or S[split account]/$amount lines, ended by ^. Accounts of one name are
    /// one account.
    /// </summary>
    public class QIFExporter
    {
        private readonly List<Transaction> transactions = new List<Transaction>();

        public void AddTransaction(Transaction transaction)
        {
            transactions.Add(transaction);
        }

        public void AddTransactions(List<Transaction> transactions)
        {
            this.transactions.AddRange(transactions);
        }

        /// <summary>
        /// All accounts' registers in one text.
        /// </summary>
        public string Export()
        {
            return string.Concat(ExportByAccounts().Values);
        }

        /// <summary>
        /// One text per account, in the order the accounts first appear.
        /// </summary>
        public Dictionary<Account, string> ExportByAccounts()
        {
            return transactions.GroupBy(x => x.Account.Name)
                .ToDictionary(x => x.First().Account, x => exportAccount(x.First().Account, x));
        }

        private static string exportAccount(Account account, IEnumerable<Transaction> register)
        {
            var type = typeName(account.Type);
            var qif = new StringBuilder();
            qif.AppendLine("!Account").AppendLine("N" + account.Name).AppendLine("T" + type).AppendLine("^");
            qif.AppendLine("!Type:" + type);
            foreach (var transaction in register)
            {
                qif.AppendLine("D" + transaction.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture));
                qif.AppendLine("T" + amount(transaction.Amount));
                if (!string.IsNullOrEmpty(transaction.Number)) qif.AppendLine("N" + transaction.Number);
                if (!string.IsNullOrEmpty(transaction.Description)) qif.AppendLine("P" + transaction.Description);
                if (transaction.Splits != null && transaction.Splits.Any())
                {
                    foreach (var split in transaction.Splits)
                    {
                        qif.AppendLine("S[" + split.AccountTransferTo.Name + "]").AppendLine("$" + amount(split.Amount));
                    }
                }
                else if (transaction.AccountTransferTo != null)
                {
                    qif.AppendLine("L[" + transaction.AccountTransferTo.Name + "]");
                }
                qif.AppendLine("^");
            }
            return qif.ToString();
        }

        private static string amount(decimal value)
        {
            return value.ToString("0.00", CultureInfo.InvariantCulture);
        }

        private static string typeName(AccountType type)
        {
            switch (type)
            {
                case AccountType.Customer: return "Oth A";
                case AccountType.Supplier: return "Oth L";
                default: return "Bank";
            }
        }
    }
}
