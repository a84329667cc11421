/*
 * Describes one document row in a list view: an order, invoice or receipt with its date, status,
 * totals, customer and balances. Rows can nest through Relateds to show linked documents.
 * DocumentBalance is computed and not a data member, so each side works it out from the serialized
 * fields instead of sending it.
 */
using Grassland.Foundation;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain.DTO
{
    [DataContract]
    public class DocumentListItem : GrasslandEntity, IId
    {
        public DocumentListItem()
        {
            // A new row starts with an empty Relateds list instead of null, so code can add to it
            // or loop over it without checking.
            Relateds = new List<DocumentListItem>();
        }

        [DataMember]
        public int Id { get; set; }
        /// <summary>
        /// 数据的日期
        /// 订单的日期，发票的日期，收款单的日期
        /// </summary>
        [DataMember]
        public DateTime Date { get; set; }
        /// <summary>
        /// 单据的状态
        /// 订单的状态，交货单的状态，发票的状态
        /// 收款的状态
        /// </summary>
        [DataMember]
        public string Status { get; set; }


        [DataMember]
        public string DocumentId { get; set; }

        [DataMember]
        public int Serial { get; set; }

        [DataMember]
        public decimal Total { get; set; }

        [DataMember]
        public string CustomerName { get; set; }
        [DataMember]
        public int? CustomerId { get; set; }

        /// <summary>
        /// 实体更新的时间
        /// </summary>
        [DataMember]
        public DateTime UpdatedDate { get; set; }

        [DataMember]
        public decimal Balance { get; set; }

        [DataMember]
        public decimal? ForeignBalance { get; set; }

        /// <summary>
        /// A value of 0 means the document has no foreign currency; DocumentBalance uses this to
        /// choose between Balance and ForeignBalance.
        /// </summary>
        [DataMember]
        public int ForeignCurrencyId { get; set; }

        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public string DocumentType { get; set; }

        /// <summary>
        /// The list holds items of the same type, so related documents can form a tree of any
        /// depth.
        /// </summary>
        [DataMember]
        public List<DocumentListItem> Relateds { get; set; }

        /// <summary>
        /// Returns ForeignBalance when ForeignCurrencyId is not 0, and Balance otherwise. For
        /// example, with ForeignCurrencyId 3, ForeignBalance null and Balance 500, the result is 0,
        /// not 500. With ForeignCurrencyId 0, it returns Balance whatever ForeignBalance holds.
        /// </summary>
        public decimal DocumentBalance
        {
            get
            {
                if (ForeignCurrencyId != 0)
                {
                    return ForeignBalance.GetValueOrDefault();
                }
                else
                {
                    return Balance;
                }
            }
        }
    }
}
