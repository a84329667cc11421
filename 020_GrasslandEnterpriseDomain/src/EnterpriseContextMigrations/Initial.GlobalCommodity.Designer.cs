using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Builders;
using System.Data.Entity.Migrations.Infrastructure;

namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    public sealed partial class Initial : DbMigration, IMigrationMetadata
    {
        private static object FirstTableColumns(ColumnBuilder c)
        {
            return new
            {
                Id = c.Int(nullable: false, identity: true),
                Name = c.String(maxLength: 4000),
                FullName = c.String(maxLength: 4000),
                Code = c.String(maxLength: 4000),
                Address = c.String(maxLength: 4000),
                Contact = c.String(maxLength: 4000),
                ParentId = c.Int(),
                Email = c.String(maxLength: 4000),
                Mobile = c.String(maxLength: 4000),
                Phone = c.String(maxLength: 4000),
                Fax = c.String(maxLength: 4000),
                Latitude = c.Decimal(nullable: false, precision: 15, scale: 5),
                Longitude = c.Decimal(nullable: false, precision: 15, scale: 5),
                Zoom = c.Int(nullable: false),
                Amount = c.Decimal(nullable: false, precision: 15, scale: 5),
                ManagerId = c.Int(),
                OwnerId = c.Int(),
                Logo = c.String(maxLength: 4000),
                Level = c.Int(),
                Kind = c.Int(nullable: false),
                StartTime = c.DateTime(nullable: false),
                Website = c.String(maxLength: 4000),
                CountryCode = c.Int(nullable: false),
                CityCode = c.Int(nullable: false),
                Postcode = c.String(maxLength: 4000),
                IsVerified = c.Boolean(nullable: false),
                Description = c.String(maxLength: 4000),
                CreateBy = c.String(maxLength: 4000),
                CreateTime = c.DateTime(nullable: false),
                UpdateBy = c.String(maxLength: 4000),
                UpdateTime = c.DateTime(nullable: false),
                IsAvailable = c.Boolean(nullable: false),
                Remarks = c.String(),
                Status = c.Int(nullable: false)
            };
        }

        private static object SecondTableColumns(ColumnBuilder c)
        {
            return new
            {
                Id = c.Int(nullable: false, identity: true),
                Kind = c.Int(nullable: false),
                Name = c.String(maxLength: 4000),
                Amount = c.Decimal(nullable: false, precision: 15, scale: 5),
                Sequence = c.Int(nullable: false),
                CreateBy = c.String(maxLength: 4000),
                CreateTime = c.DateTime(nullable: false),
                UpdateBy = c.String(maxLength: 4000),
                UpdateTime = c.DateTime(nullable: false),
                IsAvailable = c.Boolean(nullable: false),
                Remarks = c.String(),
                Status = c.Int(nullable: false)
            };
        }

        private static object ThirdTableColumns(ColumnBuilder c)
        {
            return new
            {
                Id = c.Int(nullable: false, identity: true),
                Name = c.String(maxLength: 4000),
                Code = c.String(maxLength: 4000),
                Description = c.String(maxLength: 4000),
                IsDefault = c.Boolean(nullable: false),
                CreateBy = c.String(maxLength: 4000),
                CreateTime = c.DateTime(nullable: false),
                UpdateBy = c.String(maxLength: 4000),
                UpdateTime = c.DateTime(nullable: false),
                IsAvailable = c.Boolean(nullable: false),
                Remarks = c.String(),
                Status = c.Int(nullable: false)
            };
        }

        private static object FourthTableColumns(ColumnBuilder c)
        {
            return new
            {
                Id = c.Int(nullable: false, identity: true),
                Name = c.String(maxLength: 4000),
                Title = c.String(maxLength: 4000),
                Code = c.String(maxLength: 4000),
                Address = c.String(maxLength: 4000),
                Email = c.String(maxLength: 4000),
                Mobile = c.String(maxLength: 4000),
                Phone = c.String(maxLength: 4000),
                Contact = c.String(maxLength: 4000),
                Description = c.String(maxLength: 4000),
                CreateBy = c.String(maxLength: 4000),
                CreateTime = c.DateTime(nullable: false),
                UpdateBy = c.String(maxLength: 4000),
                UpdateTime = c.DateTime(nullable: false),
                IsAvailable = c.Boolean(nullable: false),
                Remarks = c.String(),
                Status = c.Int(nullable: false)
            };
        }
    }
}
