namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.1-30610")]
    public sealed partial class EnterpriseDomainUpdate : DbMigration, IMigrationMetadata
    {
        private static object AgentColumns(ColumnBuilder c)
        {
            return new
            {
                id = c.Int(nullable: false, identity: true),
                CreateTime = c.DateTime(nullable: false),
                Name = c.String(maxLength: 4000),
                BusinessScope = c.String(maxLength: 4000),
                RegisterCapital = c.Decimal(nullable: false, precision: 15, scale: 5),
                TaxNumber = c.String(maxLength: 4000),
                EstablishmentDate = c.DateTime(nullable: false),
                LegalRepresentative = c.String(maxLength: 4000),
                OperatingDeadline = c.DateTime(nullable: false),
                IsAgent = c.Boolean(nullable: false),
                PostAddress = c.String(),
                Enabled = c.Int(nullable: false),

            };
        }
        
        private static object CompanyColumns(ColumnBuilder c)
        {
            return new
            {
                id = c.Int(nullable: false, identity: true),
                Name = c.String(maxLength: 4000),
                RegisterCapital = c.Decimal(nullable: false, precision: 15, scale: 5),
                PaidInCapital = c.Decimal(nullable: false, precision: 15, scale: 5),
                PaidInRate = c.Int(nullable: false),
                UnpaidCapital = c.Decimal(nullable: false, precision: 15, scale: 5),
                TaxNumber = c.String(maxLength: 4000),
                EstablishmentDate = c.DateTime(nullable: false),
                LegalRepresentative = c.String(maxLength: 4000),
                Corporation = c.Int(nullable: false),
                Shareholder = c.Int(nullable: false),
                Intermediary = c.String(maxLength: 4000),
                IsFinancial = c.Boolean(nullable: false),
                PostAddress = c.String(maxLength: 4000),
                TaxLogin = c.Boolean(nullable: false),
                TaxLoginName = c.String(maxLength: 4000),
                TaxLoginTime = c.DateTime(nullable: false),
                FinanceLoginName = c.String(maxLength: 4000),
                OperatingDeadline = c.DateTime(nullable: false),
                FinanceLogin = c.Boolean(nullable: false),
                Remarks = c.String(),
                Enabled = c.Int(nullable: false),

            };
        }
        
        private static object BalanceColumns(ColumnBuilder c)
        {
            return new
            {
                id = c.Int(nullable: false, identity: true),
                Type = c.Int(nullable: false),
                Key = c.String(maxLength: 4000),
                KCPosition = c.String(maxLength: 4000),
                Balance = c.Decimal(precision: 15, scale: 5),
                BeginBalance = c.Double(),
                CompanyId = c.Int(),
                DepartmentId = c.Int(),
                Remarks = c.String(maxLength: 4000),
                ProductId = c.Int(),
                RelatedID = c.String(),
                Number = c.Int(nullable: false),

            };
        }
    }
}
