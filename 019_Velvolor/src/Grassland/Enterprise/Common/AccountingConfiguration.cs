/*
 * Holds accounting settings: an on/off flag, a list of account name entries and an optional last
 * export date. Each AccountName entry has its properties marked as data members for data contract
 * serialization. An entry pairs a name with an item type and type name, a payload id, a debit or
 * credit side and a negative flag.
 */
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Common
{
    public class AccountingConfiguration
    {
        public bool Enable { get; set; }

        public List<AccountName> AccountNames { get; set; }

        /// <summary>
        /// Nullable, so a configuration with no recorded export leaves it null.
        /// </summary>
        public DateTime? LastExportDate { get; set; }
    }

    [AutoDataContract]
    public class AccountName
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public AccountItemType Type { get; set; }

        [DataMember]
        public string TypeName { get; set; }

        [DataMember]
        public int PayLoadId { get; set; }

        [DataMember]
        public DebitCredit Entry { get; set; }

        [DataMember]
        public bool Negative { get; set; }
    }
}
