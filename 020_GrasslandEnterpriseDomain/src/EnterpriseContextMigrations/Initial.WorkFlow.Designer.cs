using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    public sealed partial class Initial : DbMigration, IMigrationMetadata
    {
        private static bl<System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel> vm(System.Data.Entity.Migrations.Builders.ColumnBuilder c)
        {
            return new bl<System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel> (
                c.Int(nullable: false, identity: true), 
                c.String(maxLength: 4000), 
                c.String(maxLength: 4000), 
                c.String(maxLength: 4000), 
                c.String(maxLength: 4000), 
                c.String(maxLength: 4000), 
                c.String(maxLength: 4000), 
                c.String(maxLength: 4000), 
                c.Decimal(nullable: false, precision: 15, scale: 5), 
                c.Decimal(nullable: false, precision: 15, scale: 5), 
                c.Int(nullable: false), 
                c.Decimal(nullable: false, precision: 15, scale: 5), 
                c.Int(), 
                c.Int(nullable: false), 
                c.Int(), 
                c.Int(), 
                c.String(maxLength: 4000), 
                c.DateTime(nullable: false), 
                c.String(maxLength: 4000), 
                c.Int(nullable: false), 
                c.Int(nullable: false), 
                c.String(maxLength: 4000), 
                c.Boolean(nullable: false), 
                c.String(maxLength: 4000), 
                c.String(maxLength: 4000), 
                c.DateTime(nullable: false), 
                c.String(maxLength: 4000), 
                c.DateTime(nullable: false), 
                c.Boolean(nullable: false), 
                c.String(), 
                c.Int(nullable: false));
        }
        
        private static bm<System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel> vn(System.Data.Entity.Migrations.Builders.ColumnBuilder c)
        {
            return new bm<System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel> (
                c.Int(nullable: false, identity: true), 
                c.Int(nullable: false), 
                c.String(maxLength: 4000), 
                c.Decimal(precision: 15, scale: 5), 
                c.Double(), 
                c.Double(), 
                c.Int(), 
                c.Int(), 
                c.String(maxLength: 4000), 
                c.String(maxLength: 4000), 
                c.Int(), 
                c.Int(), 
                c.String(), 
                c.Int(nullable: false));
        }
        
        private static bn<System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel> vo(System.Data.Entity.Migrations.Builders.ColumnBuilder c)
        {
            return new bn<System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel,System.Data.Entity.Migrations.Model.ColumnModel> (
                c.Int(nullable: false, identity: true), 
                c.String(maxLength: 4000), 
                c.String(maxLength: 4000), 
                c.Double(), 
                c.Double(), 
                c.Double(), 
                c.Int(nullable: false), 
                c.Int(nullable: false), 
                c.Int(), 
                c.Int(), 
                c.Int(), 
                c.String(maxLength: 4000), 
                c.String(), 
                c.Int(nullable: false), 
                c.Int());
        }
    }
}
