/*
 * Flat report row that joins a stock document header with one of its line items. The header part
 * covers store, destination store, branch, document id, date and the issue, receive and transfer
 * statuses. The line part covers item, product, unit, quantity, unit value and total. Every
 * property is marked as a data member. Most ids and amounts are nullable so that absent values
 * stay null. The two closing ids are non-nullable.
 */
using System;
using System.Runtime.Serialization;
using Grassland.Foundation;
using System.ComponentModel;
using Grassland.Declarative;

namespace Grassland.Enterprise.Domain.DTO
{
    [AutoNotifyPropertyChanged]
    [AutoDataContract]
    [DataContract]
    public class StockIssueReceivedTransferReportDTO : GrasslandEntity
    {
        [DataMember]
        public int? StoreId { get; set; }
        [DataMember]
        public string StatusText { get; set; }
        [DataMember]
        public string StoreName { get; set; }
        [DataMember]
        public int? BranchId { get; set; }
        [DataMember]
        public string DocumentId { get; set; }
        [DataMember]
        public string Remark { get; set; }
        [DataMember]
        public DateTime DateTime { get; set; }

        /// <summary>
        /// The row carries three separate status fields, one each for receive, issue and transfer.
        /// </summary>
        [DataMember]
        public StockReceiveStatus ReceivedStatus { get; set; }


        [DataMember]
        public StockIssueStatus IssuesStatus { get; set; }

        [DataMember]
        public int? DstoreId { get; set; }
        [DataMember]
        public string DstoreName { get; set; }
        [DataMember]
        public StockTransferStatus TransferStatus { get; set; }

        [DataMember]
        public int? No { get; set; }

        [DataMember]
        public int? Order { get; set; }
        [DataMember]
        public string Item { get; set; }
        [DataMember]
        public int? ProductId { get; set; }
        [DataMember]
        public string ItemCode { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public decimal? UnitValue { get; set; }
        [DataMember]
        public string Unit { get; set; }
        [DataMember]
        public double? Quantity { get; set; }
        /// <summary>
        /// Total is a stored value. Nothing here computes it from UnitValue and Quantity.
        /// </summary>
        [DataMember]
        public decimal? Total { get; set; }

        /// <summary>
        /// These ids are non-nullable, so a row with no receive or transfer holds 0 rather than
        /// null.
        /// </summary>
        [DataMember]
        public int StockReceiveId { get; set; }

        [DataMember]
        public int StockTransferId { get; set; } 
    }
}
