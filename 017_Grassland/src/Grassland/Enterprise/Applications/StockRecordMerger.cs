/*
 * Imports stock rows from a record table. The constructor sets the columns and adds Store and
 * Serial only when multiple locations or serial tracking is configured. retrieveItem marks a row
 * for deletion when it has a non-zero Id and as new otherwise, and always returns an empty DTO.
 * For each changed row, saveItem finds the product by item code and submits a stock record. When
 * serial tracking is on, it also submits a serial linked to the new stock Id. It then submits a
 * stock transaction and marks the row Saved.
 */
using Grassland.Business;
using Grassland.Declarative;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using GarbeZo.Common; 
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Grassland.Enterprise.Applications
{
    public class StockRecordMerger : RecordMerger<StockImportDTO>
    {
        [Dependency]
        public IServiceBase<Stock> Stocks {get;set;}
        [Dependency]
        public IServiceBase<Store> Stores { get; set; }
        [Dependency]
        public IServiceBase<Product> Products { get; set; }
        [Dependency]
        public IServiceBase<StockSerial> StockSerial { get; set; }
        [Dependency]
        public IServiceBase<StockTransaction> StockTransactions { get; set; }

        #region Injection
        [Dependency]
        public IConfigurationManager configurationManager { get; set; }

        #endregion


        public StockRecordMerger(IConfigurationManager configurationManager) 
        {
            this.recordTable.SetColumn(x=>x.Id)
                            .SetColumn(x=>x.ItemCode)
                            .SetColumn(x=>x.Unit)
                            .SetColumn(x=>x.Quantity)
                            .SetColumn(x=>x.UnitCost)
                            .SetColumn(x=>x.UnitPrice)
                            ;

            // This uses the constructor argument; the injected property of the same name is not
            // filled until after construction.
            if (configurationManager.Set<ERPConfiguration>().Get(x=>x.Inventory.MultipleLocation))
            {
                this.recordTable.SetColumn(x => x.StoreId, caption: "Store") ;
            }

            if (configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.SerialTracking))
            {
                this.recordTable.SetColumn(x => x.Serial);
            }

        }


        protected override StockImportDTO retrieveItem(RecordMergeRow<StockImportDTO> row,out bool isNew,out bool toDelete)
        {
            isNew = false; toDelete = false  ;
            // Null and DBNull are checked before the int cast. For example, Id 5 means delete,
            // while 0, null or DBNull means new.
            if (row.DataRow["Id"] != null && row.DataRow["Id"] != DBNull.Value && (int)row.DataRow["Id"] != 0 && row.DataRow["Id"].ToString() != "")
                toDelete = true;
            else
                isNew = true;


            return new StockImportDTO();
        }


        protected override void saveItem(StockImportDTO  item,RecordMergeRow<StockImportDTO> row)
        {
            // Unchanged rows are skipped and keep their status.
            if (row.Result != RecordMergeResult.Unchanged )
            {

                var  stock= new Stock();

                var stockTransaction = new StockTransaction();


                // A row without an item code saves nothing yet is still marked Saved.
                if (item.ItemCode != null)
                {
                    // The first product with a matching item code is used. If none exists, the
                    // exception ends this row before it is marked Saved.
                    var product = Products.GetCollection().Where(x => x.ItemCode ==  item.ItemCode).FirstOrDefault();
                    if (product == null)
                    {
                        throw new ApplicationException("Item code not found") ;
                    }
                    stock.Id = item.Id ;
                    stock.ProductId = product.Id;
                    stock.Unit = item.Unit;
                    stock.Quantity = (double)item.Quantity;
                    stock.UnitPrice = item.UnitPrice;
                    stock.UnitCost = item.UnitCost;


                    stockTransaction.ProductId = product.Id;
                    stockTransaction.Unit = item.Unit;
                    stockTransaction.Quantity = (double)item.Quantity;
                    stockTransaction.UnitCost = item.UnitCost;

                    // Without multiple locations, StoreId stays at its default on both records.
                    if (configurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.MultipleLocation))
                    {
                        stock.StoreId = item.StoreId;
                        stockTransaction.StoreId = item.StoreId;
                    }

                    // The stock has to be submitted first, because the serial record needs the Id
                    // the service returns.
                    var newStock=this.Stocks.Submit(stock);

                    if (configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.SerialTracking))
                    {
                        var stockSerial = new StockSerial();
                        stockSerial.StockId = newStock.Id;
                        // The serial is put on the transaction here, before the transaction is
                        // submitted below.
                        stockTransaction.Serial= item.Serial;
                        stockSerial.Serial=item.Serial;
                        StockSerial.Submit(stockSerial);
                    }

                    StockTransactions.Submit(stockTransaction);

                }

                row.Status = RecordMergeRowStatus.Saved;
            }


        }


      

    }
}
