/*
 * Builds an in-memory, read-only stock summary for each non-deleted product whose type includes
 * the Material flag. Each summary has its total quantity and a quantity-weighted average unit
 * cost, converted by the rate of the product's currency when the product has one. Query returns
 * the same full list and does not apply its query model. Single-item reads, submit and delete all
 * throw NotSupportedException.
 */
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Grassland.MRP.Services
{
	[AutoDataContract]
	public class RawMaterialStockItemService : IServiceBase<RawMaterialStockItem>, ICollectionService<RawMaterialStockItem>, IDeleteService<RawMaterialStockItem>
	{
		public IEnumerable<RawMaterialStockItem> GetCollection(string query = null, string[] includes = null)
		{
			using (var entities = new EnterpriseContext())
			{
				var currencies = entities.Currencies.Where(x => !x.Audit.Deleted).ToList();

				// ToList runs the database query first, so the projection below, with its helper
				// calls and thread culture, runs in memory.
				var list = entities.Products.Include("Stocks").Where(x => !x.Audit.Deleted && x.Type.HasFlag(ProductType.Material)).ToList().Select(x =>
				{
					decimal total = 0;

					// All is true for a product with no stocks, which gives a total of 0. Any
					// stock without a cost also leaves the total at 0. Example: costs 2 × qty 3
					// and 4 × qty 1 give a total of 10.
					if (x.Stocks.All(y => y.UnitCost != null))
					{
						total = x.Stocks.Sum(y => y.UnitCost.Value * (decimal)y.Quantity);
                    }

                    decimal? unitCost = null;
                    
                    // A zero total leaves unitCost null, so a missing cost is not shown as zero.
                    // In the example, 10 / 4 gives 2.5.
                    if(total != 0)
                    {
                        unitCost = total / (decimal)x.Stocks.Sum(y => y.Quantity);
                    }

					var currencySymbol = Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencySymbol;
					var currencyValue = unitCost ?? 0;
                    var currencyRate = 1.0M;

                    if (GrasslandDynamicHelper.ContainsProperty(x.Dynamic, "CurrencyId"))
                    {
                        // Single throws unless exactly one non-deleted currency has the stored id.
                        var currency = currencies.Single(y => y.Id == GrasslandDynamicHelper.GetProperty<int>(x.Dynamic, "CurrencyId"));
                        currencySymbol = currency.Symbol;
                        currencyRate = currency.Rate;
                        // With a rate of 2, a unit cost of 2.5 becomes 1.25. The null unit cost of
                        // an uncosted product stays null, while CurrencyValue stays 0.
                        unitCost = unitCost / currency.Rate;

                        currencyValue /= currency.Rate;
                    }

					return new RawMaterialStockItem
					{
						ProductId = x.Id,
						ItemCode = x.ItemCode, 
                        Name = x.Name, 
						Unit = x.TypicalUnit, 
						Quantity = x.Stocks.Sum(y=>y.Quantity),
                        UnitCost = unitCost,
                        CurrencySymbol = currencySymbol,
                        CurrencyValue = currencyValue,
                        CurrencyRate = currencyRate
					};
                });
                
				// The deferred Select must be enumerated here, while the context is still open.
				return list.ToList();
			}
		}

		public void Delete(RawMaterialStockItem item)
		{
			throw new NotSupportedException();
		}

		public RawMaterialStockItem GetItem(string id, string[] includes = null)
		{
			throw new NotSupportedException();
		}

		public RawMaterialStockItem GetItemById(int? id, string[] includes = null)
		{
			throw new NotSupportedException();
		}

		public RawMaterialStockItem Submit(RawMaterialStockItem model)
		{
			throw new NotSupportedException();
		}


		public IResultSet<RawMaterialStockItem> Query(QueryModel query)
		{
			var items = GetCollection();
			return new ResultSet<RawMaterialStockItem>
			{
				List = items
			};
		}
	}
}
