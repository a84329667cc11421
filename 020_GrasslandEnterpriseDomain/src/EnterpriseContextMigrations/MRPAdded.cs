/*
 * An Entity Framework code-first migration that adds a nullable expected arrival date to purchase
 * orders and creates thirteen manufacturing tables. The tables cover materials and their
 * substitutions, bills of material, work orders, issue and return notes, indirect issue notes and
 * work sheets. Up builds each table with an identity key, its foreign keys and one index per
 * foreign key column. Down undoes this in three passes: all foreign keys, then all indexes, then
 * the column and the tables. The explicit metadata members give the migrations runner this step's
 * identifier and its target model.
 */
namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class MRPAdded : DbMigration, IMigrationMetadata
    {
        /// <summary>
        /// Looks up strings in the resource set named after this type; only Target reads from it.
        /// </summary>
        private readonly ResourceManager Resources = new ResourceManager(typeof(MRPAdded));
        
        /// <summary>
        /// The manufacturing tables with their keys and indexes, the inverse of Down. Only the key
        /// and reference columns are known here (the model snapshot of this step is missing).
        /// </summary>
        public override void Up()
        {
            // The column is nullable, so it can be added to a PurchaseOrders table that already
            // has rows; those rows get NULL instead of needing a default value.
            AddColumn("dbo.PurchaseOrders", "ExpectedArrivalDate", c => c.DateTime());
            // Each CreateTable runs after every table its foreign keys point to, for example
            // Materials before BillOfMaterialLines, and BillOfMaterialLines before WorkOrderLines.
            // Keep that order if tables are added or moved. Products and Stores already exist
            // before this step.
            CreateTable("dbo.Materials", c => new { Id = c.Int(nullable: false, identity: true), ProductId = c.Int(nullable: false) })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Products", t => t.ProductId)
                .Index(t => t.ProductId);
            // The two references here are independent: ProductId is required and points at
            // Products, while Material_Id is nullable and points at Materials. A substitution row
            // may therefore exist with no material.
            CreateTable("dbo.MaterialSubstitutions", c => new { Id = c.Int(nullable: false, identity: true), ProductId = c.Int(nullable: false), Material_Id = c.Int() })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Products", t => t.ProductId)
                .ForeignKey("dbo.Materials", t => t.Material_Id)
                .Index(t => t.ProductId)
                .Index(t => t.Material_Id);
            // ProductId is nullable, so a bill of material may exist without a product.
            CreateTable("dbo.BillOfMaterials", c => new { Id = c.Int(nullable: false, identity: true), ProductId = c.Int() })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Products", t => t.ProductId)
                .Index(t => t.ProductId);
            // Only the link to BillOfMaterials cascades: deleting a bill removes its lines. A
            // Materials row still used by a line cannot be deleted, because that key does not
            // cascade.
            CreateTable("dbo.BillOfMaterialLines", c => new { Id = c.Int(nullable: false, identity: true), MaterialId = c.Int(), BillOfMaterialId = c.Int(nullable: false) })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Materials", t => t.MaterialId)
                .ForeignKey("dbo.BillOfMaterials", t => t.BillOfMaterialId, cascadeDelete: true)
                .Index(t => t.MaterialId)
                .Index(t => t.BillOfMaterialId);
            // StoreId is nullable, so a note may be saved without a store.
            CreateTable("dbo.IndirectMaterialIssueNotes", c => new { Id = c.Int(nullable: false, identity: true), StoreId = c.Int() })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Stores", t => t.StoreId)
                .Index(t => t.StoreId);
            // Lines cascade with their note, but RawMaterialId points at Products, not at
            // Materials.
            CreateTable("dbo.IndirectMaterialIssueNoteLines", c => new { Id = c.Int(nullable: false, identity: true), IndirectMaterialIssueNoteId = c.Int(nullable: false), RawMaterialId = c.Int() })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.IndirectMaterialIssueNotes", t => t.IndirectMaterialIssueNoteId, cascadeDelete: true)
                .ForeignKey("dbo.Products", t => t.RawMaterialId)
                .Index(t => t.IndirectMaterialIssueNoteId)
                .Index(t => t.RawMaterialId);
            // BillOfMaterialId is required and does not cascade, so a bill of material with work
            // orders cannot be deleted until those work orders are gone.
            CreateTable("dbo.WorkOrders", c => new { Id = c.Int(nullable: false, identity: true), BillOfMaterialId = c.Int(nullable: false) })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.BillOfMaterials", t => t.BillOfMaterialId)
                .Index(t => t.BillOfMaterialId);
            // Work order lines cascade with their work order. BillOfMaterialLineId is nullable and
            // does not cascade, so a bill line referenced here blocks deletion of that bill line.
            CreateTable("dbo.WorkOrderLines", c => new { Id = c.Int(nullable: false, identity: true), BillOfMaterialLineId = c.Int(), WorkOrderId = c.Int(nullable: false) })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.BillOfMaterialLines", t => t.BillOfMaterialLineId)
                .ForeignKey("dbo.WorkOrders", t => t.WorkOrderId, cascadeDelete: true)
                .Index(t => t.BillOfMaterialLineId)
                .Index(t => t.WorkOrderId);
            // The work order reference is required and does not cascade, unlike the lines' link to
            // their work order.
            CreateTable("dbo.MaterialIssueNotes", c => new { Id = c.Int(nullable: false, identity: true), WorkOrderId = c.Int(nullable: false), StoreId = c.Int() })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.WorkOrders", t => t.WorkOrderId)
                .ForeignKey("dbo.Stores", t => t.StoreId)
                .Index(t => t.WorkOrderId)
                .Index(t => t.StoreId);
            // A worked case for deletion: deleting a WorkOrder would cascade to its
            // WorkOrderLines. It still fails if any MaterialIssueNotes row references that work
            // order. It also fails if any of these lines still points at one of its work order
            // lines, because neither key cascades. Deleting a MaterialIssueNote removes its lines.
            CreateTable("dbo.MaterialIssueNoteLines", c => new { Id = c.Int(nullable: false, identity: true), WorkOrderLineId = c.Int(), MaterialIssueNoteId = c.Int(nullable: false), RawMaterialId = c.Int() })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.WorkOrderLines", t => t.WorkOrderLineId)
                .ForeignKey("dbo.MaterialIssueNotes", t => t.MaterialIssueNoteId, cascadeDelete: true)
                .ForeignKey("dbo.Products", t => t.RawMaterialId)
                .Index(t => t.WorkOrderLineId)
                .Index(t => t.MaterialIssueNoteId)
                .Index(t => t.RawMaterialId);
            // Return notes mirror issue notes: a required work order, which does not cascade, and
            // an optional store.
            CreateTable("dbo.MaterialReturnNotes", c => new { Id = c.Int(nullable: false, identity: true), WorkOrderId = c.Int(nullable: false), StoreId = c.Int() })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.WorkOrders", t => t.WorkOrderId)
                .ForeignKey("dbo.Stores", t => t.StoreId)
                .Index(t => t.WorkOrderId)
                .Index(t => t.StoreId);
            // Same three references as the issue note lines, with only the link to the parent
            // return note cascading.
            CreateTable("dbo.MaterialReturnNoteLines", c => new { Id = c.Int(nullable: false, identity: true), WorkOrderLineId = c.Int(), MaterialReturnNoteId = c.Int(nullable: false), RawMaterialId = c.Int() })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.WorkOrderLines", t => t.WorkOrderLineId)
                .ForeignKey("dbo.MaterialReturnNotes", t => t.MaterialReturnNoteId, cascadeDelete: true)
                .ForeignKey("dbo.Products", t => t.RawMaterialId)
                .Index(t => t.WorkOrderLineId)
                .Index(t => t.MaterialReturnNoteId)
                .Index(t => t.RawMaterialId);
            // Work sheets hang off a work order the same way the notes do and do not cascade with
            // it.
            CreateTable("dbo.WorkSheets", c => new { Id = c.Int(nullable: false, identity: true), WorkOrderId = c.Int(nullable: false), StoreId = c.Int() })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.WorkOrders", t => t.WorkOrderId)
                .ForeignKey("dbo.Stores", t => t.StoreId)
                .Index(t => t.WorkOrderId)
                .Index(t => t.StoreId);
        }

        /// <summary>
        /// Reverses Up and leaves PurchaseOrders and the existing Products and Stores tables as
        /// they were before this step.
        /// </summary>
        public override void Down()
        {
            // All 24 foreign keys created in Up are dropped before any table. Once no constraint
            // links the new tables, the DropTable calls below can run in any order.
            DropForeignKey("dbo.MaterialIssueNotes", "WorkOrderId", "dbo.WorkOrders");
            DropForeignKey("dbo.MaterialIssueNotes", "StoreId", "dbo.Stores");
            DropForeignKey("dbo.MaterialReturnNoteLines", "WorkOrderLineId", "dbo.WorkOrderLines");
            DropForeignKey("dbo.MaterialReturnNoteLines", "RawMaterialId", "dbo.Products");
            DropForeignKey("dbo.MaterialReturnNotes", "WorkOrderId", "dbo.WorkOrders");
            DropForeignKey("dbo.WorkSheets", "WorkOrderId", "dbo.WorkOrders");
            DropForeignKey("dbo.WorkSheets", "StoreId", "dbo.Stores");
            DropForeignKey("dbo.WorkOrderLines", "WorkOrderId", "dbo.WorkOrders");
            DropForeignKey("dbo.WorkOrders", "BillOfMaterialId", "dbo.BillOfMaterials");
            DropForeignKey("dbo.MaterialReturnNotes", "StoreId", "dbo.Stores");
            DropForeignKey("dbo.MaterialReturnNoteLines", "MaterialReturnNoteId", "dbo.MaterialReturnNotes");
            DropForeignKey("dbo.MaterialIssueNoteLines", "WorkOrderLineId", "dbo.WorkOrderLines");
            DropForeignKey("dbo.WorkOrderLines", "BillOfMaterialLineId", "dbo.BillOfMaterialLines");
            DropForeignKey("dbo.MaterialIssueNoteLines", "RawMaterialId", "dbo.Products");
            DropForeignKey("dbo.MaterialIssueNoteLines", "MaterialIssueNoteId", "dbo.MaterialIssueNotes");
            DropForeignKey("dbo.IndirectMaterialIssueNotes", "StoreId", "dbo.Stores");
            DropForeignKey("dbo.IndirectMaterialIssueNoteLines", "RawMaterialId", "dbo.Products");
            DropForeignKey("dbo.IndirectMaterialIssueNoteLines", "IndirectMaterialIssueNoteId", "dbo.IndirectMaterialIssueNotes");
            DropForeignKey("dbo.BillOfMaterials", "ProductId", "dbo.Products");
            DropForeignKey("dbo.BillOfMaterialLines", "MaterialId", "dbo.Materials");
            DropForeignKey("dbo.MaterialSubstitutions", "Material_Id", "dbo.Materials");
            DropForeignKey("dbo.MaterialSubstitutions", "ProductId", "dbo.Products");
            DropForeignKey("dbo.Materials", "ProductId", "dbo.Products");
            DropForeignKey("dbo.BillOfMaterialLines", "BillOfMaterialId", "dbo.BillOfMaterials");
            // The 24 indexes from Up are dropped next, one per foreign key column, before the
            // tables that hold them.
            DropIndex("dbo.WorkSheets", new[] { "StoreId" });
            DropIndex("dbo.WorkSheets", new[] { "WorkOrderId" });
            DropIndex("dbo.WorkOrders", new[] { "BillOfMaterialId" });
            DropIndex("dbo.MaterialReturnNotes", new[] { "StoreId" });
            DropIndex("dbo.MaterialReturnNotes", new[] { "WorkOrderId" });
            DropIndex("dbo.MaterialReturnNoteLines", new[] { "RawMaterialId" });
            DropIndex("dbo.MaterialReturnNoteLines", new[] { "MaterialReturnNoteId" });
            DropIndex("dbo.MaterialReturnNoteLines", new[] { "WorkOrderLineId" });
            DropIndex("dbo.WorkOrderLines", new[] { "WorkOrderId" });
            DropIndex("dbo.WorkOrderLines", new[] { "BillOfMaterialLineId" });
            DropIndex("dbo.MaterialIssueNoteLines", new[] { "RawMaterialId" });
            DropIndex("dbo.MaterialIssueNoteLines", new[] { "MaterialIssueNoteId" });
            DropIndex("dbo.MaterialIssueNoteLines", new[] { "WorkOrderLineId" });
            DropIndex("dbo.MaterialIssueNotes", new[] { "StoreId" });
            DropIndex("dbo.MaterialIssueNotes", new[] { "WorkOrderId" });
            DropIndex("dbo.IndirectMaterialIssueNoteLines", new[] { "RawMaterialId" });
            DropIndex("dbo.IndirectMaterialIssueNoteLines", new[] { "IndirectMaterialIssueNoteId" });
            DropIndex("dbo.IndirectMaterialIssueNotes", new[] { "StoreId" });
            DropIndex("dbo.MaterialSubstitutions", new[] { "Material_Id" });
            DropIndex("dbo.MaterialSubstitutions", new[] { "ProductId" });
            DropIndex("dbo.Materials", new[] { "ProductId" });
            DropIndex("dbo.BillOfMaterialLines", new[] { "BillOfMaterialId" });
            DropIndex("dbo.BillOfMaterialLines", new[] { "MaterialId" });
            DropIndex("dbo.BillOfMaterials", new[] { "ProductId" });
            // Dropping the column discards any expected arrival dates stored since Up ran.
            DropColumn("dbo.PurchaseOrders", "ExpectedArrivalDate");
            // With every foreign key already removed, these drops do not depend on parent or child
            // order.
            DropTable("dbo.WorkSheets");
            DropTable("dbo.WorkOrders");
            DropTable("dbo.MaterialReturnNotes");
            DropTable("dbo.MaterialReturnNoteLines");
            DropTable("dbo.WorkOrderLines");
            DropTable("dbo.MaterialIssueNoteLines");
            DropTable("dbo.MaterialIssueNotes");
            DropTable("dbo.IndirectMaterialIssueNoteLines");
            DropTable("dbo.IndirectMaterialIssueNotes");
            DropTable("dbo.MaterialSubstitutions");
            DropTable("dbo.Materials");
            DropTable("dbo.BillOfMaterialLines");
            DropTable("dbo.BillOfMaterials");
        }
        
        /// <summary>
        /// The migrations runner orders migrations by this string and records it in its history
        /// table once Up succeeds; it must stay unique among the context's migrations.
        /// </summary>
        string IMigrationMetadata.Id
        {
            get { return "201412160248472_MRPAdded"; }
        }
        
        /// <summary>
        /// Returns null, so no source model is supplied for this step.
        /// </summary>
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        /// <summary>
        /// Read from the resource set; the runner treats it as the model state after this
        /// migration, for comparison with later model changes.
        /// </summary>
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
