namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations {
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.1-30610")]
    public sealed partial class EnterpriseDomainUpdate : DbMigration, System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata {
        
        public override void Up() {
            CreateTable(
                "dbo.EnterpriseContainerDataEntities",
                c => new
                    {
                        EnterpriseContainerId = c.Int(nullable: false, identity: true),
                        Name = c.String(maxLength: 4000),
                        Code = c.String(maxLength: 4000),
                        Description = c.String(maxLength: 4000),
                        Settings = c.String(maxLength: 4000),
                        Version = c.String(maxLength: 4000),
                        Contact = c.String(maxLength: 4000),
                        OperatorId = c.String(maxLength: 4000),
                        Mobile = c.String(maxLength: 4000),
                        Phone = c.String(maxLength: 4000),
                        Fax = c.String(maxLength: 4000),
                        Email = c.String(maxLength: 4000),
                        Website = c.String(maxLength: 4000),
                        Address = c.String(maxLength: 4000),
                        Longitude = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Latitude = c.Decimal(nullable: false, precision: 15, scale: 5),
                        GraspContainerId = c.Int(nullable: false),
                        Longitude_Wgs84 = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Latitude_Wgs84 = c.Decimal(nullable: false, precision: 15, scale: 5),
                        EnterpriseType = c.Int(nullable: false),
                        AmountKind = c.Int(nullable: false),
                        AmountOfScale = c.Int(nullable: false),
                        BusinessForm = c.Int(nullable: false),
                        RelatedEnterprisesId = c.String(maxLength: 4000),
                        RegisteredCapital = c.String(maxLength: 4000),
                        BusinessScope = c.String(maxLength: 4000),
                        CoreCompanyId = c.String(maxLength: 4000),
                        ParentCompanyId = c.String(maxLength: 4000),
                        EstablishmentDate = c.DateTime(nullable: false),
                        Counties = c.String(maxLength: 4000),
                        SuperiorCompanyId = c.String(maxLength: 4000),
                        Supporting = c.Boolean(nullable: false),
                        TaxCode = c.String(maxLength: 4000),
                        CorporateRepresentative = c.Boolean(nullable: false),
                        Leader = c.String(maxLength: 4000),
                        LaborUnionLeader = c.Boolean(nullable: false),
                        Influence = c.String(maxLength: 4000),
                        Country = c.Boolean(nullable: false),
                        Provincial = c.String(maxLength: 4000),
                        UnifiedSocialCreditId = c.String(maxLength: 4000),
                        BusinessLicense = c.String(maxLength: 4000),
                        AdministrativeDivision = c.Int(nullable: false),
                        State = c.Int(nullable: false),
                        Status = c.String(),
                    })
                .PrimaryKey(t => t.EnterpriseContainerId);
            
            CreateTable(
                "dbo.ProcessPlanDataEntities",
                c => new
                    {
                        ProcessPlanId = c.Int(nullable: false, identity: true),
                        Source = c.Int(nullable: false),
                        ReceptBaseId = c.Int(nullable: false),
                        ExecutingBaseId = c.Int(nullable: false),
                        BranchId = c.Int(nullable: false),
                        Name = c.String(maxLength: 4000),
                        FileId = c.String(maxLength: 4000),
                        Content = c.String(maxLength: 4000),
                        ContentHash = c.String(maxLength: 4000),
                        EnterpriseId = c.Int(nullable: false),
                        Code = c.String(maxLength: 4000),
                        CreateTimestamp = c.DateTime(nullable: false),
                        OperatorID = c.String(maxLength: 4000),
                        keywords = c.String(maxLength: 4000),
                        Files = c.Int(nullable: false),
                        FileQuantity = c.Int(nullable: false),
                        Accessories = c.String(maxLength: 4000),
                        CompanyName = c.String(maxLength: 4000),
                        Feedback = c.String(maxLength: 4000),
                        Description = c.String(maxLength: 4000),
                        RequisitionList = c.String(maxLength: 4000),
                        SignerTimestamp = c.DateTime(nullable: false),
                        Signer = c.String(maxLength: 4000),
                        State = c.Int(nullable: false),
                        DrawDown = c.Boolean(nullable: false),
                        CodeNumber = c.Int(nullable: false),
                        Status = c.String(),
                    })
                .PrimaryKey(t => t.ProcessPlanId);
            
            CreateTable(
                "dbo.SupplyPlanDataEntities",
                c => new
                    {
                        SupplyPlanId = c.Int(nullable: false, identity: true),
                        SourceKind = c.Int(nullable: false),
                        SourceId = c.Int(nullable: false),
                        DestinationKind = c.Int(nullable: false),
                        DestinationId = c.Int(nullable: false),
                        SpecificationId = c.Int(nullable: false),
                        Name = c.String(maxLength: 4000),
                        Specification = c.String(maxLength: 4000),
                        Quantity = c.Int(nullable: false),
                        UnitA = c.Int(nullable: false),
                        Weight = c.Double(nullable: false),
                        WeightUnit = c.Int(nullable: false),
                        Remark = c.String(maxLength: 4000),
                        CreateTimestamp = c.DateTime(nullable: false),
                        DrawDown = c.Boolean(nullable: false),
                        ProcessPlanId = c.Int(nullable: false),
                        Status = c.String(),
                    })
                .PrimaryKey(t => t.SupplyPlanId);
            
            CreateTable(
                "dbo.PlanCountingDataEntities",
                c => new
                    {
                        PlanCountingId = c.Int(nullable: false, identity: true),
                        FarmProductId = c.Int(nullable: false),
                        EmployeeId = c.Int(nullable: false),
                        UnitConverterId = c.Int(nullable: false),
                        Operator = c.String(maxLength: 4000),
                        Quantity = c.Double(nullable: false),
                        CreateTimestamp = c.DateTime(nullable: false),
                        ModifyTimestamp = c.DateTime(nullable: false),
                        MDate = c.String(maxLength: 4000),
                        ProcessPlanId = c.Int(nullable: false),
                        Status = c.String(),
                    })
                .PrimaryKey(t => t.PlanCountingId);
            
            CreateTable(
                "dbo.PlanCountingResultDataEntities",
                c => new
                    {
                        PlanCountingResultId = c.Int(nullable: false, identity: true),
                        Date = c.DateTime(nullable: false),
                        Operator = c.String(maxLength: 4000),
                        PlanCountingId = c.Int(nullable: false),
                        ModifyTimestamp = c.DateTime(nullable: false),
                        MDate = c.String(maxLength: 4000),
                        IsDeleted = c.Boolean(nullable: false),
                        Status = c.String(),
                    })
                .PrimaryKey(t => t.PlanCountingResultId);
            
            CreateTable(
                "dbo.ProcessPlanFlowRecordDataEntities",
                c => new
                    {
                        ProcessPlanFlowRecordId = c.Int(nullable: false, identity: true),
                        DateTime = c.DateTime(nullable: false),
                        Operator = c.String(maxLength: 4000),
                        CurrentState = c.Int(nullable: false),
                        CreateTimestamp = c.DateTime(nullable: false),
                        ModifyTimestamp = c.DateTime(nullable: false),
                        MDate = c.String(maxLength: 4000),
                        ProcessPlanId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Status = c.String(),
                    })
                .PrimaryKey(t => t.ProcessPlanFlowRecordId);
            
            CreateTable(
                "dbo.ProductMovementDataEntities",
                c => new
                    {
                        ProductMovementId = c.Int(nullable: false, identity: true),
                        ID = c.Int(nullable: false),
                        SourceKind = c.Int(nullable: false),
                        Source = c.Int(nullable: false),
                        DestinationKind = c.Int(nullable: false),
                        Destination = c.Int(nullable: false),
                        BranchIdJson = c.String(maxLength: 4000),
                        ProductOperationItemJson = c.String(maxLength: 4000),
                        CreateTimestamp = c.DateTime(nullable: false),
                        Status = c.String(),
                    })
                .PrimaryKey(t => t.ProductMovementId);
            
            CreateTable(
                "dbo.ProductMovementFlowRecordDataEntities",
                c => new
                    {
                        ProductMovementFlowRecordId = c.Int(nullable: false, identity: true),
                        Date = c.DateTime(nullable: false),
                        Operator = c.String(maxLength: 4000),
                        CurrentState = c.Int(nullable: false),
                        CreateTimestamp = c.DateTime(nullable: false),
                        ModifyTimestamp = c.DateTime(nullable: false),
                        MDate = c.String(maxLength: 4000),
                        ProductMovementId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Status = c.String(),
                    })
                .PrimaryKey(t => t.ProductMovementFlowRecordId);
            
            CreateTable(
                "dbo.ProductAggregateTaskDataEntities",
                c => new
                    {
                        ProductAggregateTaskId = c.Int(nullable: false, identity: true),
                        ProductAggregateTaskItemsId = c.Int(nullable: false),
                        ActualQuantity = c.Int(nullable: false),
                        Status = c.String(),
                    })
                .PrimaryKey(t => t.ProductAggregateTaskId);
            
        }
        
        public override void Down() {
            DropTable("dbo.ProductAggregateTaskDataEntities");
            DropTable("dbo.ProductMovementFlowRecordDataEntities");
            DropTable("dbo.ProductMovementDataEntities");
            DropTable("dbo.ProcessPlanFlowRecordDataEntities");
            DropTable("dbo.PlanCountingResultDataEntities");
            DropTable("dbo.PlanCountingDataEntities");
            DropTable("dbo.SupplyPlanDataEntities");
            DropTable("dbo.ProcessPlanDataEntities");
            DropTable("dbo.EnterpriseContainerDataEntities");
        }
    }
}
