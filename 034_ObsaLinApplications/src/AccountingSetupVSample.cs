/*
 * Exposes an AccountNames property of the same type as AccountingSetupVM's, filled with a fixed
 * list that needs no configuration or services. It holds ten entries: debit and credit pairs for
 * Invoice, Retail, CashBill, CreditNote and Receipt.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Grassland.Enterprise.Common;

namespace ObsaLin.Applications
{
    public class AccountingSetupVSample
    {
        /// <summary>
        /// A new list is built on every read, so changes made to a returned list are not kept. The
        /// entries differ from the view model's defaults: sales post to "Income:Sales", nothing is
        /// flagged Negative, and there are no tax, purchase or payment-method entries.
        /// </summary>
        public System.Collections.Generic.List<AccountName> AccountNames
        {
            get
            {
                return new System.Collections.Generic.List<AccountName>
                {
                    new AccountName
                    {
                        Type = AccountItemType.Invoice,
                        Entry = DebitCredit.Debit,
                        Name = "Assets:Accounts Receivable"
                    },
                    new AccountName
                    {
                        Type = AccountItemType.Invoice,
                        Entry = DebitCredit.Credit,
                        Name = "Income:Sales"
                    },
                    new AccountName
                    {
                        Type = AccountItemType.Retail,
                        Entry = DebitCredit.Debit,
                        Name = "Assets:Cash"
                    },
                    new AccountName
                    {
                        Type = AccountItemType.Retail,
                        Entry = DebitCredit.Credit,
                        Name = "Income:Sales"
                    },
                    new AccountName
                    {
                        Type = AccountItemType.CashBill,
                        Entry = DebitCredit.Debit,
                        Name = "Assets:Cash"
                    },
                    new AccountName
                    {
                        Type = AccountItemType.CashBill,
                        Entry = DebitCredit.Credit,
                        Name = "Income:Sales"
                    },
                    new AccountName
                    {
                        Type = AccountItemType.CreditNote,
                        Entry = DebitCredit.Debit,
                        Name = "Assets:Accounts Receivable"
                    },
                    new AccountName
                    {
                        Type = AccountItemType.CreditNote,
                        Entry = DebitCredit.Credit,
                        Name = "Income:Sales"
                    },
                    new AccountName
                    {
                        Type = AccountItemType.Receipt,
                        Entry = DebitCredit.Debit,
                        Name = "Assets:Checking Account"
                    },
                    new AccountName
                    {
                        Type = AccountItemType.Receipt,
                        Entry = DebitCredit.Credit,
                        Name = "Assets:Accounts Receivable"
                    }
                };
            }
        }
    }
}
