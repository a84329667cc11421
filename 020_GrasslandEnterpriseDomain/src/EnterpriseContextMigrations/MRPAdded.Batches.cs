/*
 * Entity Framework 6 code-first migration that adds MRP batch storage: one batch-record table and
 * three child tables (items, sequences, units), each pointing at a record through
 * MRPBatchRecordId. Every relationship here cascades on delete, so removing a dbo.EntSeries row
 * removes its batch records, and removing a record removes all its items, sequences and units. Up
 * builds the schema and Down takes it apart in reverse order: foreign keys first, then indexes,
 * then tables.
 */
namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class MRPAdded : DbMigration
    {
        /// <summary>
        /// Creates the four tables together with their keys and indexes; each CreateTable call
        /// chains its primary key, foreign key and index onto the table it defines.
        /// </summary>
        public override void Up()
        {
            // Items belong to a batch record through a required integer key that is indexed for
            // lookups by record. The double columns are non-nullable, so each row must supply a
            // value for every quantity.
            CreateTable(
                "dbo.MRPBatchItems",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        SemiBatchNumber = c.String(maxLength: 4000),
                        DemandBatchNumber = c.String(nullable: false, maxLength: 4000),
                        MaterialCode = c.String(nullable: false, maxLength: 4000),
                        Quantity = c.Double(nullable: false),
                        ChildMaterialType = c.Int(nullable: false),
                        ChildId = c.Int(nullable: false),
                        Needs = c.Double(nullable: false),
                        Available = c.Double(nullable: false),
                        Received = c.Double(nullable: false),
                        Deficiency = c.Double(nullable: false),
                        BaseMaterialType = c.Int(nullable: false),
                        BaseMaterialId = c.String(maxLength: 4000),
                        MRPBatchRecordId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.MRPBatchRecords", t => t.MRPBatchRecordId, cascadeDelete: true)
                .Index(t => t.MRPBatchRecordId);
            
            // Records are the parent of the three other tables and are themselves tied to
            // dbo.EntSeries through the required string column EntSerialName. Like the other
            // bounded strings in this migration, that column is capped at 4000 characters.
            CreateTable(
                "dbo.MRPBatchRecords",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        BatchNumber = c.String(nullable: false, maxLength: 4000),
                        CreatedTime = c.DateTime(nullable: false),
                        Name = c.String(maxLength: 4000),
                        StartTime = c.DateTime(nullable: false),
                        EndTime = c.DateTime(nullable: false),
                        EntSerialName = c.String(nullable: false, maxLength: 4000),
                        TimeSpan = c.Int(nullable: false),
                        FilePath = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.EntSeries", t => t.EntSerialName, cascadeDelete: true)
                .Index(t => t.EntSerialName);
            
            // Sequence rows use the same required, cascading, indexed MRPBatchRecordId link as
            // items. They repeat the ChildId, ChildMaterialType and BaseMaterial columns but carry
            // their own set of numeric fields.
            CreateTable(
                "dbo.MRPBatchSequences",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        MRPBatchRecordId = c.Int(nullable: false),
                        ChildId = c.Int(nullable: false),
                        ChildMaterialType = c.Int(nullable: false),
                        Needs = c.Double(nullable: false),
                        Current = c.Double(nullable: false),
                        Inbound = c.Double(nullable: false),
                        SurplusInbound = c.Double(nullable: false),
                        BaseMaterialType = c.Int(nullable: false),
                        BaseMaterialId = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.MRPBatchRecords", t => t.MRPBatchRecordId, cascadeDelete: true)
                .Index(t => t.MRPBatchRecordId);
            
            // OriginalBatchNumber is the only string column here declared without maxLength, so
            // unlike the other strings it has no length cap and may be null.
            CreateTable(
                "dbo.MRPBatchUnits",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        MaterialCode = c.String(nullable: false, maxLength: 4000),
                        MaterialType = c.Int(nullable: false),
                        MaterialName = c.String(nullable: false, maxLength: 4000),
                        IsAccess = c.Boolean(nullable: false),
                        CreateTime = c.DateTime(nullable: false),
                        ModifyTime = c.DateTime(nullable: false),
                        CreatePerson = c.String(maxLength: 4000),
                        ModifyPeroson = c.String(maxLength: 4000),
                        MRPBatchRecordId = c.Int(nullable: false),
                        OriginalBatchNumber = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.MRPBatchRecords", t => t.MRPBatchRecordId, cascadeDelete: true)
                .Index(t => t.MRPBatchRecordId);
            
        }
        
        /// <summary>
        /// Undoes Up in three phases; keeping this order lets each drop succeed against the schema
        /// Up created.
        /// </summary>
        public override void Down()
        {
            // Constraints come off first, so no table is still referenced by another when the
            // tables are dropped below.
            DropForeignKey("dbo.MRPBatchUnits", "MRPBatchRecordId", "dbo.MRPBatchRecords");
            DropForeignKey("dbo.MRPBatchSequences", "MRPBatchRecordId", "dbo.MRPBatchRecords");
            DropForeignKey("dbo.MRPBatchItems", "MRPBatchRecordId", "dbo.MRPBatchRecords");
            DropForeignKey("dbo.MRPBatchRecords", "EntSerialName", "dbo.EntSeries");
            // Each index Up created is removed before its table, mirroring the Index calls in Up.
            DropIndex("dbo.MRPBatchUnits", new[] { "MRPBatchRecordId" });
            DropIndex("dbo.MRPBatchSequences", new[] { "MRPBatchRecordId" });
            DropIndex("dbo.MRPBatchRecords", new[] { "EntSerialName" });
            DropIndex("dbo.MRPBatchItems", new[] { "MRPBatchRecordId" });
            // With no foreign keys left, the four tables can be dropped in any order.
            DropTable("dbo.MRPBatchUnits");
            DropTable("dbo.MRPBatchSequences");
            DropTable("dbo.MRPBatchRecords");
            DropTable("dbo.MRPBatchItems");
        }
    }
}
