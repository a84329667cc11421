/*
 * Represents one row of a purchase item inquiry report: the creation and document dates, document
 * and supplier invoice ids, vendor, two categories, item, description, serial number, goods
 * received note document id, value and currency. Unlike most other DTOs in this folder, it has no
 * DataContract or DataMember attributes.
 */
using Grassland.Domain;
using Grassland.Foundation;
using System;

namespace Grassland.Enterprise.Domain.DTO
{
    public class PurchaseItemInquiryReportItem : GrasslandEntity
    {
        #region Properties
        public DateTime CreationDate
        {
            get;set;
        }
        public DateTime DocumentDate
        {
            get;set;
        }
        public string DocumentId
        {
            get;set;
        }
        public string SupplierInvoice
        {
            get;set;
        }
        public string Vendor
        {
            get;set;
        }
        public string Category1
        {
            get;set;
        }
        public string Category2
        {
            get;set;
        }
        public string Item
        {
            get;set;
        }
        public string Description
        {
            get;set;
        }
        public string SerialNumber
        {
            get;set;
        }
        public string GoodsReceivedNoteDocumentId
        {
            get; set;
        }
        /// <summary>
        /// Value is nullable, so a row may carry no amount. Currency is a separate string and is
        /// not applied to Value here.
        /// </summary>
        public decimal? Value
        {
            get;set;
        }
        public string Currency
        {
            get;set;
        }
        #endregion
    }
}
