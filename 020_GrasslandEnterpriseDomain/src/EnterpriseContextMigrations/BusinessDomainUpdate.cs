/*
 * An Entity Framework migration whose Up and Down make no schema changes when applied or reverted.
 */
using System.Data.Entity.Migrations;

namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    public sealed partial class BusinessDomainUpdate : DbMigration
    {
        public override void Up()
        {
        }
        
        public override void Down()
        {
        }
    }
}
