/*
 * Declares the serializable rows for customer statements and aging reports, plus a query model for
 * fetching statement lines. A statement line links a customer to a document and carries a date,
 * description, optional credit and debit amounts and a balance. Two aging types hold the same six
 * decimal buckets, one for customers and one for vendors. The classes only store values; whatever
 * fills them does all the calculation.
 */
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using System;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain.DTO
{
    [DataContract]
    [Declarative.AutoDataContract]
    public class CustomerStatementofAccountItem : GrasslandEntity
    {
        [DataMember]
        public string CustomerName { get; set; }

        [DataMember]
        public int CustomerId { get; set; }

        /// <summary>
        /// 记账的类型，是借还是贷
        /// </summary>
        [DataMember]
        public string Type { get; set; }

        [DataMember]
        public string DocumentId { get; set; }

        /// <summary>
        /// Id is an integer separate from both CustomerId and the string DocumentId, so a line can
        /// be told apart even when several lines share one document.
        /// </summary>
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public DateTime Date { get; set; }

        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Credit and Debit are both nullable, so a line can fill one side and leave the other
        /// null, while Balance always holds a value.
        /// </summary>
        [DataMember]
        public decimal? Credit { get; set; }

        [DataMember]
        public decimal? Debit { get; set; }

        [DataMember]
        public decimal Balance { get; set; }
        [DataMember]
        public DateTime CreatedOn { get; set; }
    }
    /// <summary>
    /// Holds amounts in six buckets named by day ranges. This class sets no range limits, so the
    /// code that fills it decides which amount goes into which bucket.
    /// </summary>
    [DataContract]
    [Declarative.AutoDataContract]
    public class AgingAccountItem : GrasslandEntity
    {
        [DataMember]
        public decimal BelowThirty { get; set; }

        [DataMember]
        public decimal Sixty { get; set; }

        [DataMember]
        public decimal Ninety { get; set; }

        [DataMember]
        public decimal HundredTweenty { get; set; }

        [DataMember]
        public decimal HundredFifty { get; set; }

        [DataMember]
        public decimal AboveHundredFifty { get; set; }
    }

    /// <summary>
    /// Its members are the same as AgingAccountItem, but it is a distinct type and serializes as
    /// its own contract. A change meant for both aging reports must be made in each class.
    /// </summary>
    [DataContract]
    [Declarative.AutoDataContract]
    public class AgingAccountItemForVendor : GrasslandEntity
    {
        [DataMember]
        public decimal BelowThirty { get; set; }

        [DataMember]
        public decimal Sixty { get; set; }

        [DataMember]
        public decimal Ninety { get; set; }

        [DataMember]
        public decimal HundredTweenty { get; set; }

        [DataMember]
        public decimal HundredFifty { get; set; }

        [DataMember]
        public decimal AboveHundredFifty { get; set; }
    }
    /// <summary>
    /// 客户往来账目明细的查询模型，继承自查询的模型
    /// </summary>
    public class CustomerStatementofAccountItemQueryModel : QueryModel
    {
        /// <summary>
        /// 是否返回所有的客户往来账目明细
        /// </summary>
        public bool GetAllReceivableAccountItems { get; set; }

        /// <summary>
        /// 客户的Id
        /// </summary>
        public int CustomerId { get; set; }

        
    }
}
