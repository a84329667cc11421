/*
 * A smaller Entity Framework context exposing only purchase orders, stock transactions and
 * purchase requisitions, entity types that also appear in the full enterprise context.
 */
using Microsoft.Practices.Unity;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using Grassland.Domain;

namespace Grassland.Enterprise.Domain
{
    public class ERPContext : BaseContext<ERPContext>
    {
        public DbSet<PurchaseOrder> PurchaseOrders { get; set; }
        public DbSet<StockTransaction> StockTransactions { get; set; }
        public DbSet<PurchaseRequisition> PurchaseRequisitions { get; set; }

        public ERPContext()
            : base()
        {
        }
    }
}
