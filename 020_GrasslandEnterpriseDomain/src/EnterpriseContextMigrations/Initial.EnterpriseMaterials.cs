namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [GeneratedCode("EntityFramework.Migrations", "6.1.1-30610")]
    public sealed partial class Initial : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Initial));
        
        string IMigrationMetadata.Id
        {
            get { return "201404051055557_Initial"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        public override void Up()
        {
            Sql(@"
                CREATE OR ALTER PROCEDURE [dbo].[AbsorbPropertyLog]
                    @LogDateTime datetime
                	,@BeginDateTime datetime
                	,@EndDateTime datetime
                AS
                BEGIN
	                -- SET NOCOUNT ON added to prevent extra result sets from
	                -- interfering with SELECT statements.
	                SET NOCOUNT ON;

                    -- Insert statements for procedure here
	                INSERT INTO [enterprise].[PropertyLogs]([CreatedBy],[CreatedTime],[UpdatedBy],[UpdatedTime],[Version],[IsTemporary],[Type],[From],[To],[CategoryID],[LogDateTime])
			                SELECT -1,@LogDateTime,-1,@LogDateTime,0,0,pe.Type,pe.[From],null,pe.CategoryID,@LogDateTime
                            FROM (SELECT * FROM [enterprise].[PropertyLogs] as pl1
                                  WHERE pl1.IsTemporary=0 AND pl1.LogDateTime>=@BeginDateTime AND pl1.LogDateTime<=@EndDateTime) as pe
		                LEFT OUTER JOIN (SELECT * FROM [enterprise].[PropertyLogs] as pl
                                    WHERE pl.IsTemporary=1) as pe1
                ON pe.[Type]=pe1.[Type] AND pe.[CategoryID]=pe1.[CategoryID] AND pe.[From]=pe1.[To]
                WHERE pe1.[To] is NULL AND pe.Type<>5

	                INSERT INTO [enterprise].[PropertyLogs]([CreatedBy],[CreatedTime],[UpdatedBy],[UpdatedTime],[Version],[IsTemporary],[Type],[From],[To],[CategoryID],[LogDateTime])
			                SELECT -1,@LogDateTime,-1,@LogDateTime,0,0,pe.Type,pe.[To],null,pe.CategoryID,@LogDateTime
                            FROM (SELECT * FROM [enterprise].[PropertyLogs] as pl1
                                  WHERE pl1.IsTemporary=0 AND pl1.LogDateTime>=@BeginDateTime AND pl1.LogDateTime<=@EndDateTime) as pe
		                LEFT OUTER JOIN (SELECT * FROM [enterprise].[PropertyLogs] as pl
                                    WHERE pl.IsTemporary=1) as pe1
                ON pe.[Type]=pe1.[Type] AND pe.[CategoryID]=pe1.[CategoryID] AND pe.[To]=pe1.[From]
                WHERE pe1.[From] is NULL AND pe.Type=5

	                DELETE Pe FROM  [enterprise].[PropertyLogs] AS pe
	                            WHERE IsTemporary=1 AND LogDateTime>=@BeginDateTime AND LogDateTime<=@EndDateTime
                END
GO
"
            );
            CreateTable(
                "enterprise.Contracts",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        CurrencyID = c.Int(),
                        Unit = c.Int(nullable: false),
                        ContractNo = c.String(maxLength: 4000),
                        Price = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Quantity = c.Decimal(nullable: false, precision: 15, scale: 5),
                        PriceUnit = c.Int(nullable: false),
                        Amount = c.Decimal(nullable: false, precision: 15, scale: 5),
                        MaterialID = c.Int(),
                        Supplier = c.String(maxLength: 4000),
                        ParentID = c.Int(),
                        EffectiveTime = c.DateTime(nullable: false),
                        Name = c.String(maxLength: 4000),
                        Level = c.Int(nullable: false),
                        Sequence = c.Int(nullable: false),
                        Code = c.String(maxLength: 4000),
                        IsDefault = c.Boolean(nullable: false),
                        Description = c.String(maxLength: 4000),
                        CreatedBy = c.String(maxLength: 4000),
                        CreatedTime = c.DateTime(nullable: false),
                        UpdatedBy = c.String(maxLength: 4000),
                        UpdatedTime = c.DateTime(nullable: false),
                        IsUsing = c.Boolean(nullable: false),
                        Memo = c.String(),
                        Version = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ID);
            
            CreateTable(
                "enterprise.PriceAdjustments",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        CurrencyID = c.Int(),
                        Price = c.Double(nullable: false),
                        Rate = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Adjustment = c.Decimal(precision: 15, scale: 5),
                        Name = c.String(maxLength: 4000),
                        Unit = c.Int(nullable: false),
                        Description = c.String(maxLength: 4000),
                        Memo = c.String(),
                        Version = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ID);
            
            CreateTable(
                "enterprise.Currencies",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        Symbol = c.String(maxLength: 4000),
                        Description = c.String(maxLength: 4000),
                        CreatedBy = c.String(maxLength: 4000),
                        CreatedTime = c.DateTime(nullable: false),
                        UpdatedBy = c.String(maxLength: 4000),
                        UpdatedTime = c.DateTime(nullable: false),
                        IsUsing = c.Boolean(nullable: false),
                        Memo = c.String(),
                        Version = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ID);
            
            CreateTable(
                "enterprise.Organizations",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        ParentID = c.Int(),
                        Type = c.Int(nullable: false),
                        EffectiveTime = c.DateTime(nullable: false),
                        Name = c.String(maxLength: 4000),
                        Level = c.Int(nullable: false),
                        Sequence = c.Int(nullable: false),
                        Code = c.String(maxLength: 4000),
                        IsDefault = c.Boolean(nullable: false),
                        Description = c.String(maxLength: 4000),
                        CreatedBy = c.String(maxLength: 4000),
                        CreatedTime = c.DateTime(nullable: false),
                        UpdatedBy = c.String(maxLength: 4000),
                        UpdatedTime = c.DateTime(nullable: false),
                        IsUsing = c.Boolean(nullable: false),
                        Memo = c.String(),
                        Version = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ID);
            
            CreateTable(
                "enterprise.Materials",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        CurrencyID = c.Int(),
                        SupplierID = c.Int(),
                        Name = c.String(maxLength: 4000),
                        Grade = c.Int(),
                        Specification = c.String(maxLength: 4000),
                        CurrentPrice = c.Decimal(precision: 15, scale: 5),
                        Origin = c.String(maxLength: 4000),
                        Weight = c.Double(),
                        Unit = c.Int(nullable: false),
                        Memo = c.String(),
                        Version = c.Int(nullable: false),
                        CategoryID = c.Int(),
                    })
                .PrimaryKey(t => t.ID);
            
            CreateTable(
                "enterprise.ExchangeStandards",
                c => new
                    {
                        ID = c.Int(nullable: false),
                        CorrespondingCurrency = c.Int(),
                        CurrentCurrency = c.Int(),
                        Version = c.Int(nullable: false),
                        CreatedTime = c.DateTime(nullable: false),
                        CreatedBy = c.String(maxLength: 4000),
                        UpdatedBy = c.String(maxLength: 4000),
                        UpdatedTime = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.ID);
            
            CreateTable(
                "enterprise.ModifiedExchanges",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        SlaveHotCanPrice = c.Double(nullable: false),
                        MasterPrice = c.Double(nullable: false),
                        MasterConvertionRate = c.Decimal(nullable: false, precision: 15, scale: 5),
                        MasterPriceUnit = c.Int(nullable: false),
                        CreatedTime = c.DateTime(nullable: false),
                        CreatedBy = c.String(maxLength: 4000),
                        UpdatedBy = c.String(maxLength: 4000),
                        UpdatedTime = c.DateTime(nullable: false),
                        Uncertainty = c.Int(nullable: false),
                        LogDateTime = c.DateTime(nullable: false),
                        LocalTime = c.DateTime(nullable: false),
                        Unit = c.Int(nullable: false),
                        CorrespondingCurrency = c.Int(nullable: false),
                        SlaveHotPrice = c.Decimal(nullable: false, precision: 15, scale: 5),
                        SlaveHotCanUnit = c.Int(nullable: false),
                        CurrentCurrency = c.Int(nullable: false),
                        LastPrice = c.Decimal(nullable: false, precision: 15, scale: 5),
                        SmpID = c.Int(),
                        Version = c.Int(nullable: false),
                        MasterPriceTypeReg = c.Int(),
                    })
                .PrimaryKey(t => t.ID);
            
            CreateStoredProcedure(
                "enterprise.ModifiedExchange_Update",
                p => new
                    {
                        ID = p.Int(),
                        SlaveHotCanPrice = p.Double(),
                        MasterPrice = p.Double(),
                        MasterConvertionRate = p.Decimal(precision: 15, scale: 5),
                        MasterPriceUnit = p.Int(),
                        CreatedTime = p.DateTime(),
                        CreatedBy = p.String(maxLength: 4000),
                        UpdatedBy = p.String(maxLength: 4000),
                        UpdatedTime = p.DateTime(),
                        Uncertainty = p.Int(),
                        LogDateTime = p.DateTime(),
                        LocalTime = p.DateTime(),
                        Unit = p.Int(),
                        CorrespondingCurrency = p.Int(),
                        SlaveHotPrice = p.Decimal(precision: 15, scale: 5),
                        SlaveHotCanUnit = p.Int(),
                        CurrentCurrency = p.Int(),
                        LastPrice = p.Decimal(precision: 15, scale: 5),
                        SmpID = p.Int(),
                        Version = p.Int(),
                        MasterPriceTypeReg = p.Int(),
                    },
                body:
                    @"UPDATE [enterprise].[ModifiedExchanges]
                      SET [SlaveHotCanPrice] = @SlaveHotCanPrice, [MasterPrice] = @MasterPrice, [MasterConvertionRate] = @MasterConvertionRate, [MasterPriceUnit] = @MasterPriceUnit, [CreatedTime] = @CreatedTime, [CreatedBy] = @CreatedBy, [UpdatedBy] = @UpdatedBy, [UpdatedTime] = @UpdatedTime, [Uncertainty] = @Uncertainty, [LogDateTime] = @LogDateTime, [LocalTime] = @LocalTime, [Unit] = @Unit, [CorrespondingCurrency] = @CorrespondingCurrency, [SlaveHotPrice] = @SlaveHotPrice, [SlaveHotCanUnit] = @SlaveHotCanUnit, [CurrentCurrency] = @CurrentCurrency, [LastPrice] = @LastPrice, [SmpID] = @SmpID, [Version] = @Version, [MasterPriceTypeReg] = @MasterPriceTypeReg
                      WHERE ([ID] = @ID);");
            
            CreateStoredProcedure(
                "enterprise.ModifiedExchange_Insert",
                p => new
                    {
                        ID = p.Int(),
                        SlaveHotCanPrice = p.Double(),
                        MasterPrice = p.Double(),
                        MasterConvertionRate = p.Decimal(precision: 15, scale: 5),
                        MasterPriceUnit = p.Int(),
                        CreatedTime = p.DateTime(),
                        CreatedBy = p.String(maxLength: 4000),
                        UpdatedBy = p.String(maxLength: 4000),
                        UpdatedTime = p.DateTime(),
                        Uncertainty = p.Int(),
                        LogDateTime = p.DateTime(),
                        LocalTime = p.DateTime(),
                        Unit = p.Int(),
                        CorrespondingCurrency = p.Int(),
                        SlaveHotPrice = p.Decimal(precision: 15, scale: 5),
                        SlaveHotCanUnit = p.Int(),
                        CurrentCurrency = p.Int(),
                        LastPrice = p.Decimal(precision: 15, scale: 5),
                        SmpID = p.Int(),
                        Version = p.Int(),
                        MasterPriceTypeReg = p.Int(),
                    },
                body:
                    @"INSERT [enterprise].[ModifiedExchanges]([SlaveHotCanPrice], [MasterPrice], [MasterConvertionRate], [MasterPriceUnit], [CreatedTime], [CreatedBy], [UpdatedBy], [UpdatedTime], [Uncertainty], [LogDateTime], [LocalTime], [Unit], [CorrespondingCurrency], [SlaveHotPrice], [SlaveHotCanUnit], [CurrentCurrency], [LastPrice], [SmpID], [Version], [MasterPriceTypeReg])
                      VALUES (@SlaveHotCanPrice, @MasterPrice, @MasterConvertionRate, @MasterPriceUnit, @CreatedTime, @CreatedBy, @UpdatedBy, @UpdatedTime, @Uncertainty, @LogDateTime, @LocalTime, @Unit, @CorrespondingCurrency, @SlaveHotPrice, @SlaveHotCanUnit, @CurrentCurrency, @LastPrice, @SmpID, @Version, @MasterPriceTypeReg)
                      
                      DECLARE @ID int
                      SELECT @ID = [ID]
                      FROM [enterprise].[ModifiedExchanges]
                      WHERE @@ROWCOUNT > 0 AND [ID] = scope_identity()
                      
                      SELECT t0.[ID]
                      FROM [enterprise].[ModifiedExchanges] AS t0
                      WHERE @@ROWCOUNT > 0 AND t0.[ID] = @ID");
            
            CreateStoredProcedure(
                "enterprise.ModifiedExchange_Delete",
                p => new
                    {
                        ID = p.Int(),
                        SlaveHotCanPrice = p.Double(),
                        MasterPrice = p.Double(),
                        MasterConvertionRate = p.Decimal(precision: 15, scale: 5),
                        MasterPriceUnit = p.Int(),
                        CreatedTime = p.DateTime(),
                        CreatedBy = p.String(maxLength: 4000),
                        UpdatedBy = p.String(maxLength: 4000),
                        UpdatedTime = p.DateTime(),
                        Uncertainty = p.Int(),
                        LogDateTime = p.DateTime(),
                        LocalTime = p.DateTime(),
                        Unit = p.Int(),
                        CorrespondingCurrency = p.Int(),
                        SlaveHotPrice = p.Decimal(precision: 15, scale: 5),
                        SlaveHotCanUnit = p.Int(),
                        CurrentCurrency = p.Int(),
                        LastPrice = p.Decimal(precision: 15, scale: 5),
                        SmpID = p.Int(),
                        Version = p.Int(),
                        MasterPriceTypeReg = p.Int(),
                    },
                body:
                    @"DELETE [enterprise].[ModifiedExchanges]
                      WHERE ([ID] = @ID)");
            
            CreateTable(
                "enterprise.Exchanges",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        MasterPrice = c.Double(nullable: false),
                        MasterConvertionRate = c.Decimal(nullable: false, precision: 15, scale: 5),
                        MasterPriceUnit = c.Int(nullable: false),
                        CreatedTime = c.DateTime(nullable: false),
                        CreatedBy = c.String(maxLength: 4000),
                        UpdatedBy = c.String(maxLength: 4000),
                        UpdatedTime = c.DateTime(nullable: false),
                        Uncertainty = c.Int(nullable: false),
                        LogDateTime = c.DateTime(nullable: false),
                        LocalTime = c.DateTime(nullable: false),
                        Unit = c.Int(nullable: false),
                        CorrespondingCurrency = c.Int(nullable: false),
                        HotMaterial = c.Int(nullable: false),
                        HotPrice = c.Decimal(nullable: false, precision: 15, scale: 5),
                        HotUnit = c.Int(nullable: false),
                        CanMaterial = c.Int(nullable: false),
                        CanPrice = c.Double(nullable: false),
                        CanUnit = c.Int(nullable: false),
                        CurrentCurrency = c.Int(nullable: false),
                        LastPrice = c.Decimal(nullable: false, precision: 15, scale: 5),
                        PublicationOrganization = c.String(maxLength: 4000),
                        PublicationURL = c.String(maxLength: 4000),
                        PriceType = c.Int(nullable: false),
                        PriceTypeOffset = c.Int(nullable: false),
                        Version = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ID);
            
            CreateTable(
                "enterprise.HandWrittenExchanges",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        MasterPrice = c.Double(nullable: false),
                        MasterConvertionRate = c.Decimal(nullable: false, precision: 15, scale: 5),
                        MasterPriceUnit = c.Int(nullable: false),
                        CreatedTime = c.DateTime(nullable: false),
                        CreatedBy = c.String(maxLength: 4000),
                        UpdatedBy = c.String(maxLength: 4000),
                        UpdatedTime = c.DateTime(nullable: false),
                        LogDateTime = c.DateTime(nullable: false),
                        LocalTime = c.DateTime(nullable: false),
                        Unit = c.Int(nullable: false),
                        CorrespondingCurrency = c.Int(nullable: false),
                        HotMaterial = c.Int(nullable: false),
                        HotPrice = c.Decimal(nullable: false, precision: 15, scale: 5),
                        HotUnit = c.Int(nullable: false),
                        CanMaterial = c.Int(nullable: false),
                        CanPrice = c.Double(nullable: false),
                        CanUnit = c.Int(nullable: false),
                        CurrentCurrency = c.Int(nullable: false),
                        LastPrice = c.Decimal(nullable: false, precision: 15, scale: 5),
                        PriceType = c.Int(nullable: false),
                        PriceTypeOffset = c.Int(nullable: false),
                        Version = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ID);
            
            CreateTable(
                "enterprise.CategoryProperties",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        CreatedTime = c.DateTime(nullable: false),
                        CreatedBy = c.String(maxLength: 4000),
                        UpdatedBy = c.String(maxLength: 4000),
                        UpdatedTime = c.DateTime(nullable: false),
                        Keyword = c.String(maxLength: 4000),
                        FirstOrderCategory = c.Int(nullable: false),
                        SecondOrderCategory = c.Int(nullable: false),
                        ThirdOrderCategory = c.Int(nullable: false),
                        FourthOrderCategory = c.Int(nullable: false),
                        Description = c.String(maxLength: 4000),
                        Version = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ID);
            
            CreateTable(
                "enterprise.FormulationTypeCategories",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        CreatedTime = c.DateTime(nullable: false),
                        CreatedBy = c.String(maxLength: 4000),
                        UpdatedBy = c.String(maxLength: 4000),
                        UpdatedTime = c.DateTime(nullable: false),
                        CategoryPropertyID = c.Int(nullable: false),
                        AlloyTypeID = c.Int(nullable: false),
                        KeyIndex = c.Int(nullable: false),
                        AlloyTypeName = c.String(maxLength: 4000),
                        Version = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ID);
            
            CreateTable(
                "enterprise.ModifiedCategories",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        CreatedTime = c.DateTime(nullable: false),
                        CreatedBy = c.String(maxLength: 4000),
                        UpdatedBy = c.String(maxLength: 4000),
                        UpdatedTime = c.DateTime(nullable: false),
                        AdjustedAveragePrice = c.Decimal(nullable: false, precision: 15, scale: 5),
                        AdjustedRangeCeiling = c.Decimal(nullable: false, precision: 15, scale: 5),
                        AdjustedRangeFloor = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Unit = c.Int(nullable: false),
                        SmpID = c.Int(),
                        Version = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ID);
            
            CreateStoredProcedure(
                "enterprise.ModifiedCategory_Update",
                p => new
                    {
                        ID = p.Int(),
                        CreatedTime = p.DateTime(),
                        CreatedBy = p.String(maxLength: 4000),
                        UpdatedBy = p.String(maxLength: 4000),
                        UpdatedTime = p.DateTime(),
                        AdjustedAveragePrice = p.Decimal(precision: 15, scale: 5),
                        AdjustedRangeCeiling = p.Decimal(precision: 15, scale: 5),
                        AdjustedRangeFloor = p.Decimal(precision: 15, scale: 5),
                        Unit = p.Int(),
                        SmpID = p.Int(),
                        Version = p.Int(),
                    },
                body:
                    @"UPDATE [enterprise].[ModifiedCategories]
                      SET [CreatedTime] = @CreatedTime, [CreatedBy] = @CreatedBy, [UpdatedBy] = @UpdatedBy, [UpdatedTime] = @UpdatedTime, [AdjustedAveragePrice] = @AdjustedAveragePrice, [AdjustedRangeCeiling] = @AdjustedRangeCeiling, [AdjustedRangeFloor] = @AdjustedRangeFloor, [Unit] = @Unit, [SmpID] = @SmpID, [Version] = @Version
                      WHERE ([ID] = @ID);");
            
            CreateStoredProcedure(
                "enterprise.ModifiedCategory_Insert",
                p => new
                    {
                        ID = p.Int(),
                        CreatedTime = p.DateTime(),
                        CreatedBy = p.String(maxLength: 4000),
                        UpdatedBy = p.String(maxLength: 4000),
                        UpdatedTime = p.DateTime(),
                        AdjustedAveragePrice = p.Decimal(precision: 15, scale: 5),
                        AdjustedRangeCeiling = p.Decimal(precision: 15, scale: 5),
                        AdjustedRangeFloor = p.Decimal(precision: 15, scale: 5),
                        Unit = p.Int(),
                        SmpID = p.Int(),
                        Version = p.Int(),
                    },
                body:
                    @"INSERT [enterprise].[ModifiedCategories]([CreatedTime], [CreatedBy], [UpdatedBy], [UpdatedTime], [AdjustedAveragePrice], [AdjustedRangeCeiling], [AdjustedRangeFloor], [Unit], [SmpID], [Version])
                      VALUES (@CreatedTime, @CreatedBy, @UpdatedBy, @UpdatedTime, @AdjustedAveragePrice, @AdjustedRangeCeiling, @AdjustedRangeFloor, @Unit, @SmpID, @Version)
                      
                      DECLARE @ID int
                      SELECT @ID = [ID]
                      FROM [enterprise].[ModifiedCategories]
                      WHERE @@ROWCOUNT > 0 AND [ID] = scope_identity()
                      
                      SELECT t0.[ID]
                      FROM [enterprise].[ModifiedCategories] AS t0
                      WHERE @@ROWCOUNT > 0 AND t0.[ID] = @ID");
            
            CreateStoredProcedure(
                "enterprise.ModifiedCategory_Delete",
                p => new
                    {
                        ID = p.Int(),
                        CreatedTime = p.DateTime(),
                        CreatedBy = p.String(maxLength: 4000),
                        UpdatedBy = p.String(maxLength: 4000),
                        UpdatedTime = p.DateTime(),
                        AdjustedAveragePrice = p.Decimal(precision: 15, scale: 5),
                        AdjustedRangeCeiling = p.Decimal(precision: 15, scale: 5),
                        AdjustedRangeFloor = p.Decimal(precision: 15, scale: 5),
                        Unit = p.Int(),
                        SmpID = p.Int(),
                        Version = p.Int(),
                    },
                body:
                    @"DELETE [enterprise].[ModifiedCategories]
                      WHERE ([ID] = @ID)");
            
            CreateTable(
                "enterprise.Categories",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        CreatedTime = c.DateTime(nullable: false),
                        CreatedBy = c.String(maxLength: 4000),
                        UpdatedBy = c.String(maxLength: 4000),
                        UpdatedTime = c.DateTime(nullable: false),
                        AveragePrice = c.Decimal(nullable: false, precision: 15, scale: 5),
                        RangeCeiling = c.Decimal(nullable: false, precision: 15, scale: 5),
                        RangeFloor = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Unit = c.Int(nullable: false),
                        Version = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ID);
            
            CreateTable(
                "enterprise.ModifiedMaterials",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        CreatedTime = c.DateTime(nullable: false),
                        CreatedBy = c.String(maxLength: 4000),
                        UpdatedBy = c.String(maxLength: 4000),
                        UpdatedTime = c.DateTime(nullable: false),
                        CurrentPrice = c.Decimal(nullable: false, precision: 15, scale: 5),
                        Unit = c.Int(nullable: false),
                        SmpID = c.Int(),
                        Version = c.Int(nullable: false),
                        CategoryID = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ID);
            
            CreateStoredProcedure(
                "enterprise.ModifiedMaterial_Update",
                p => new
                    {
                        ID = p.Int(),
                        CreatedTime = p.DateTime(),
                        CreatedBy = p.String(maxLength: 4000),
                        UpdatedBy = p.String(maxLength: 4000),
                        UpdatedTime = p.DateTime(),
                        CurrentPrice = p.Decimal(precision: 15, scale: 5),
                        Unit = p.Int(),
                        SmpID = p.Int(),
                        Version = p.Int(),
                        CategoryID = p.Int(),
                    },
                body:
                    @"UPDATE [enterprise].[ModifiedMaterials]
                      SET [CreatedTime] = @CreatedTime, [CreatedBy] = @CreatedBy, [UpdatedBy] = @UpdatedBy, [UpdatedTime] = @UpdatedTime, [CurrentPrice] = @CurrentPrice, [Unit] = @Unit, [SmpID] = @SmpID, [Version] = @Version, [CategoryID] = @CategoryID
                      WHERE ([ID] = @ID);");
            
            CreateStoredProcedure(
                "enterprise.ModifiedMaterial_Insert",
                p => new
                    {
                        ID = p.Int(),
                        CreatedTime = p.DateTime(),
                        CreatedBy = p.String(maxLength: 4000),
                        UpdatedBy = p.String(maxLength: 4000),
                        UpdatedTime = p.DateTime(),
                        CurrentPrice = p.Decimal(precision: 15, scale: 5),
                        Unit = p.Int(),
                        SmpID = p.Int(),
                        Version = p.Int(),
                        CategoryID = p.Int(),
                    },
                body:
                    @"INSERT [enterprise].[ModifiedMaterials]([CreatedTime], [CreatedBy], [UpdatedBy], [UpdatedTime], [CurrentPrice], [Unit], [SmpID], [Version], [CategoryID])
                      VALUES (@CreatedTime, @CreatedBy, @UpdatedBy, @UpdatedTime, @CurrentPrice, @Unit, @SmpID, @Version, @CategoryID)
                      
                      DECLARE @ID int
                      SELECT @ID = [ID]
                      FROM [enterprise].[ModifiedMaterials]
                      WHERE @@ROWCOUNT > 0 AND [ID] = scope_identity()
                      
                      SELECT t0.[ID]
                      FROM [enterprise].[ModifiedMaterials] AS t0
                      WHERE @@ROWCOUNT > 0 AND t0.[ID] = @ID");
            
            CreateStoredProcedure(
                "enterprise.ModifiedMaterial_Delete",
                p => new
                    {
                        ID = p.Int(),
                        CreatedTime = p.DateTime(),
                        CreatedBy = p.String(maxLength: 4000),
                        UpdatedBy = p.String(maxLength: 4000),
                        UpdatedTime = p.DateTime(),
                        CurrentPrice = p.Decimal(precision: 15, scale: 5),
                        Unit = p.Int(),
                        SmpID = p.Int(),
                        Version = p.Int(),
                        CategoryID = p.Int(),
                    },
                body:
                    @"DELETE [enterprise].[ModifiedMaterials]
                      WHERE ([ID] = @ID)");
            
            CreateIndex("enterprise.HandWrittenExchanges", "LogDateTime", unique: true);
            
            CreateIndex("enterprise.CategoryProperties", "Keyword", unique: true);
            
            CreateIndex("enterprise.FormulationTypeCategories", "KeyIndex", unique: true);
            
            CreateIndex("enterprise.FormulationTypeCategories", new[] { "CategoryPropertyID", "AlloyTypeID" }, unique: true);
            
            CreateIndex("enterprise.ModifiedCategories", "ID", unique: true);
            
            CreateIndex("enterprise.Categories", "ID", unique: true);
            
            CreateIndex("enterprise.ModifiedMaterials", "ID", unique: true);
            
            CreateIndex("enterprise.Materials", "ID", unique: true);
        }
	}
}
