/*
 * Models a sales document that carries an optional customer, a status, a currency, a salesperson,
 * a tax table and a branch, plus collections of receipts and lines. The constructor gives every
 * new bill empty trackable collections and a date of the current local time. Summary has no field
 * or column of its own. It is kept in the inherited Dynamic property bag under the key "Summary"
 * and raises a change notification whenever it is assigned. Each SalesBillLine works out its own
 * Total as Quantity times UnitPrice plus PriceAdjust; for example, 3 × 10.00 + (−2.00) gives
 * 28.00.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Domain;
using Grassland.Enterprise.Domain.DTO;

namespace Grassland.Enterprise.Domain
{   
    [Document, AutoDataContract,AutoNotifyPropertyChanged]
    public class SalesBill : GrasslandDocumentable
    {
        
        public SalesBill()
        {
            // Both collections are created before any other code runs, so callers can add receipts
            // and lines straight away; the public setters can still replace them later.
            SalesBillReceipts = new TrackableCollection<RetailReceipt>();
            SalesBillLines = new TrackableCollection<SalesBillLine>();
            // The date is stamped from DateTime.Now, which is local time, each time a SalesBill is
            // constructed.
            Document.Date = DateTime.Now;
        }

        /// <summary>
        /// 客户的Id，
        /// 如果此字段为空则表示此用户为匿名客户（现金销售）
        /// </summary>
        [DataMember] public int? CustomerId { get; set; }

        /// <summary>
        /// 客户对象
        /// </summary>
        [DataMember] public Customer Customer { get; set; }

        /// <summary>
        /// 单据状态
        /// </summary>
        [DataMember] public SalesBillStatus Status { get; set; }

        /// <summary>
        /// 销售收据，整个对象将自动生成
        /// </summary>
        [DataMember] public TrackableCollection<RetailReceipt> SalesBillReceipts { get; set; }

        /// <summary>
        /// 明细列表对象，整个对象将自动生成
        /// </summary>
        [DataMember] public TrackableCollection<SalesBillLine> SalesBillLines { get; set; }

        /// <summary>
        /// 币种
        /// </summary>
        [DataMember] public GrasslandCurrency Currency { get; set; }

        /// <summary>
        /// 销售员(自动提取)
        /// </summary>
        [DataMember] public int? SalesPersonId { get; set; }

        /// <summary>
        /// 销售员姓名（用户可以更改）
        /// </summary>
        [DataMember] public string SalesPersonName { get; set; }

        /// <summary>
        /// 表示此单据所参考的税率表（用户可以更改）
        /// </summary>
        [DataMember] public int? TaxTableUsedId { get; set; }

        /// <summary>
        /// 表示此单据所参考的税率表（用户可以更改）
        /// </summary>
        [DataMember] public TaxTable TaxTableUsed { get; set; }

        /// <summary>
        /// 自动生成字段，其存储于Dynamic字典内<br />
        /// 根据SalesBillLines所包含的明细生成，
        /// 顺序用于最后打印的条目
        /// </summary>
        [IgnoreDataMember, NotMapped] public List<TaxChargeItem> Summary {
            get {
                // Returns null if the key has never been set, so callers must tell "not generated
                // yet" (null) apart from an empty list.
                if (Dynamic.ContainsProperty("Summary"))
                    return Dynamic.GetProperty<List<TaxChargeItem>>("Summary");
                return null;
            }
            set {
                // The value goes into the Dynamic bag, and because there is no backing field, the
                // change notification is raised by hand.
                Dynamic.SetProperty("Summary", value);
                OnPropertyChanged("Summary");
            }
        }

        /// <summary>
        /// This is the optional foreign key for Branch; null means the bill has no branch.
        /// </summary>
        [DataMember]
        public int? BranchId { set; get; }



        [DataMember]
        public virtual CompanyBranch Branch { get; set; }

    }

    
}
