using System;
using System.Collections.Generic;

namespace Grassland.Enterprise.Business.Accounting
{
    /// <summary>
    /// One entry of an account's register: the amount moves between Account and AccountTransferTo,
    /// or, when Splits is set, between Account and each split's account.
    /// </summary>
    public class Transaction
    {
        public Account Account { get; set; }
        public Account AccountTransferTo { get; set; }
        public decimal Amount { get; set; }
        public string Description { get; set; }
        public DateTime Date { get; set; }
        public string Number { get; set; }
        public string Status { get; set; }
        public List<TransactionSplit> Splits { get; set; }
    }

    public class TransactionSplit
    {
        public Account AccountTransferTo { get; set; }
        public decimal Amount { get; set; }
    }

    /// <summary>
    /// An account of the accounting package, named as it is there ("Assets:Cash"). Payload is the
    /// tax code a tax account takes; PayloadId the payment method an account stands for.
    /// </summary>
    public class Account
    {
        public string Name { get; set; }
        public AccountType Type { get; set; }
        public bool Negative { get; set; }
        public string Payload { get; set; }
        public int PayloadId { get; set; }
    }

    public enum AccountType
    {
        Others,
        Customer,
        Supplier
    }
}
