/*
 * Builds a flat stock report from the Enterprise database. Query loads every stock row with a
 * positive quantity that is not marked deleted, then turns each one in memory into a
 * StockDetailReportDTO carrying product, category, parent category, store and serial details. It
 * returns the whole list as one unpaged result set. The other interface members throw
 * NotImplementedException, so Query is the one working path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Enterprise.Domain.DTO;

namespace ObsaLin.Services
{
    public class StockDetailReportService :
        IServiceBase<Grassland.Enterprise.Domain.DTO.StockDetailReportDTO>,
        ICollectionService<Grassland.Enterprise.Domain.DTO.StockDetailReportDTO>,
       IDeleteService<Grassland.Enterprise.Domain.DTO.StockDetailReportDTO>
    {

        #region Dependencies
        [Dependency]
        public IServiceBase<Grassland.Enterprise.Domain.StockSerial> StockSerials { get; set; }
        #endregion

        #region IReadService Members
        public Grassland.Enterprise.Domain.DTO.StockDetailReportDTO GetItem(string id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public StockDetailReportDTO GetItemById(int? id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public IResultSet<StockDetailReportDTO> Query(QueryModel query)
        {
            using (var context = new Grassland.Enterprise.Domain.EnterpriseContext())
            {
                // Lazy loading and proxies are turned on because the projection reads Product,
                // ProductCategory, ParentCategory, Store and Serials from entities that are
                // already loaded. Each navigation is fetched when it is touched, so the projection
                // has to finish inside this using block while the context is still open.
                context.Configuration.LazyLoadingEnabled = true;
                context.Configuration.ProxyCreationEnabled = true;
                // ToList loads the filtered stocks before the Select runs, so the projection below
                // runs as plain LINQ to Objects over the loaded entities rather than being
                // translated into SQL.
                var stocks = context.Stocks.Where(x => x.Quantity > 0 && !x.Audit.Deleted)
                                   .ToList();


                // Missing links fall back to "(none)". For example, a stock whose product has a
                // category with no parent gets its category name, a null ParentProductCategoryId
                // and "(none)" as ParentProductCategoryName. With no serials, Serials is an empty
                // list, PrimarySerial is null and SecondarySerial is string.Empty; otherwise both
                // come from the first serial.
                var result = stocks.Select(x => new Grassland.Enterprise.Domain.DTO.StockDetailReportDTO
               {
                   Id = x.Id,
                   On = x.Audit.CreatedDate,
                   LastUpdateDate = x.Audit.UpdatedDate,
                   ProductId = x.ProductId,
                   ItemCode = x.Product.ItemCode,
                   ProductName = x.Product.Name,
                   ProductCategoryId = x.Product.ProductCategoryId,
                   ProductCategoryName = x.Product.ProductCategoryId.HasValue ? x.Product.ProductCategory.Name : "(none)",
                   ParentProductCategoryId = x.Product.ProductCategoryId == null ? default(int?) : x.Product.ProductCategory.ParentCategory_Id,
                   ParentProductCategoryName = x.Product.ProductCategoryId.HasValue && x.Product.ProductCategory.ParentCategory_Id.HasValue ?
                                                                      x.Product.ProductCategory.ParentCategory.Name : "(none)",
                   Unit = x.Unit,
                   UnitCost = x.UnitCost,
                   Quantity = x.Quantity,
                   StoreId = x.StoreId,
                   StoreName = x.StoreId.HasValue ? x.Store.Name : "(none)",
                   Brand = x.Product.Brand,
                   Status = x.Status,
                   Serials = x.Serials.Select(y => y.Serial).ToList(),
                   PrimarySerial = x.Serials.Select(y => y.Serial).FirstOrDefault(),
                   SecondarySerial = x.Serials.Any() ? x.Serials.First().SecondarySerial : string.Empty
               })
                .ToList();


                // TotalItems is simply the list length and PageSize is 0, because the whole list
                // is returned in one piece with no paging.
                return new ResultSet<StockDetailReportDTO>
                {
                    List = result, TotalItems = result.Count, PageSize = 0

                };
            }

        }


        #endregion



        #region ICreateService Members
        public StockDetailReportDTO Submit(StockDetailReportDTO model)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region ICollectionService<StockDetailReport> Members

        public IEnumerable<StockDetailReportDTO> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IDeleteService<StockDetailReport> Members


        public void Delete(StockDetailReportDTO item)
        {
            throw new NotImplementedException();
        }

        #endregion


    }
}
