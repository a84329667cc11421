/*
 * Creates the initial database schema of nine tables in the Grassland.Enterprise_4_0_0_0 schema,
 * and removes it again. Up creates the tables with their primary keys, foreign keys and indexes,
 * and Down drops the same objects in exactly the reverse order. Every table starts with the same
 * twelve columns: an identity integer ProductId as primary key, then Id, ParentId, NumericCode,
 * Name, Description, Sequence, Level, Img, IsVisible, IsImmutable and Remark. Its own columns
 * follow. Each foreign key points at the ProductId of the table it references, and each foreign
 * key column gets its own index.
 */
namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Initial : DbMigration
    {
        /// <summary>
        /// Runs when the migration is applied. The other declaration of this partial class supplies
        /// the migration Id and reads the Target model from the class's resources, and those two
        /// values identify this migration to Entity Framework.
        /// </summary>
        public override void Up()
        {
            // Each menu belongs to exactly one system. SystemId is required and references
            // Systems.ProductId with no cascade delete, so a system that still has menus cannot be
            // deleted. NumericCode as decimal(15,5) allows ten digits before the point and five
            // after, for example 1234567890.12345. Columns declared with c.Int() and no nullable
            // argument, such as Img, are nullable. Target has no maxLength, so it maps to the
            // provider's unbounded string type instead of the 4000-character cap used elsewhere.
            CreateTable(
                "Grassland.Enterprise_4_0_0_0.Menus",
                c => new
                    {
                        ProductId = c.Int(nullable: false, identity: true),
                        Id = c.String(maxLength: 4000),
                        ParentId = c.String(maxLength: 4000),
                        NumericCode = c.Decimal(precision: 15, scale: 5),
                        Name = c.String(maxLength: 4000),
                        Description = c.Double(),
                        Sequence = c.Double(nullable: false),
                        Level = c.Int(nullable: false),
                        Img = c.Int(),
                        IsVisible = c.Int(),
                        IsImmutable = c.Int(),
                        Remark = c.String(maxLength: 4000),
                        SystemId = c.Int(nullable: false),
                        URL = c.String(maxLength: 4000),
                        Target = c.String(),
                        ResourceType = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ProductId)
                .ForeignKey("Grassland.Enterprise_4_0_0_0.Systems", t => t.SystemId)
                .Index(t => t.SystemId);
            
            // Systems has no foreign keys of its own but is referenced by Menus, Organisations and
            // Roles. Rows can be removed only after those dependents are gone. XRank and YRank are
            // required integers, so every insert must supply them. The XRank, YRank and Anchor
            // trio recurs in Organisations and Roles.
            CreateTable(
                "Grassland.Enterprise_4_0_0_0.Systems",
                c => new
                    {
                        ProductId = c.Int(nullable: false, identity: true),
                        Id = c.String(maxLength: 4000),
                        ParentId = c.String(maxLength: 4000),
                        NumericCode = c.Decimal(precision: 15, scale: 5),
                        Name = c.String(maxLength: 4000),
                        Description = c.Double(),
                        Sequence = c.Double(nullable: false),
                        Level = c.Int(nullable: false),
                        Img = c.Int(),
                        IsVisible = c.Int(),
                        IsImmutable = c.Int(),
                        Remark = c.String(maxLength: 4000),
                        XRank = c.Int(nullable: false),
                        YRank = c.Int(nullable: false),
                        Anchor = c.String(),
                    })
                .PrimaryKey(t => t.ProductId);
            
            // Each access right references one menu through the required MenuId, which forms a
            // chain of AccessRights to Menus to Systems. AccessRightType is a required integer
            // whose values are not constrained here.
            CreateTable(
                "Grassland.Enterprise_4_0_0_0.AccessRights",
                c => new
                    {
                        ProductId = c.Int(nullable: false, identity: true),
                        Id = c.String(maxLength: 4000),
                        ParentId = c.String(maxLength: 4000),
                        NumericCode = c.Decimal(precision: 15, scale: 5),
                        Name = c.String(maxLength: 4000),
                        Description = c.Double(),
                        Sequence = c.Double(nullable: false),
                        Level = c.Int(nullable: false),
                        Img = c.Int(),
                        IsVisible = c.Int(),
                        IsImmutable = c.Int(),
                        Remark = c.String(maxLength: 4000),
                        MenuId = c.Int(nullable: false),
                        AccessRightType = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ProductId)
                .ForeignKey("Grassland.Enterprise_4_0_0_0.Menus", t => t.MenuId)
                .Index(t => t.MenuId);
            
            // Each organisation needs an existing system through SystemId. Latitude and Longitude
            // are stored as unbounded strings, not numbers, so any numeric comparison or range
            // check on them needs a conversion first. Jobs and Positions both reference this
            // table, so an organisation with jobs or positions cannot be deleted.
            CreateTable(
                "Grassland.Enterprise_4_0_0_0.Organisations",
                c => new
                    {
                        ProductId = c.Int(nullable: false, identity: true),
                        Id = c.String(maxLength: 4000),
                        ParentId = c.String(maxLength: 4000),
                        NumericCode = c.Decimal(precision: 15, scale: 5),
                        Name = c.String(maxLength: 4000),
                        Description = c.Double(),
                        Sequence = c.Double(nullable: false),
                        Level = c.Int(nullable: false),
                        Img = c.Int(),
                        IsVisible = c.Int(),
                        IsImmutable = c.Int(),
                        Remark = c.String(maxLength: 4000),
                        EnglishName = c.String(),
                        Abbr = c.String(),
                        Latitude = c.String(),
                        Longitude = c.String(),
                        Type = c.Int(nullable: false),
                        SystemId = c.Int(nullable: false),
                        XRank = c.Int(nullable: false),
                        YRank = c.Int(nullable: false),
                        Anchor = c.String(),
                    })
                .PrimaryKey(t => t.ProductId)
                .ForeignKey("Grassland.Enterprise_4_0_0_0.Systems", t => t.SystemId)
                .Index(t => t.SystemId);
            
            // Principal_Id is an optional reference from a principal to a row of the same table,
            // and null means no link. It holds the integer ProductId of the referenced row.
            CreateTable(
                "Grassland.Enterprise_4_0_0_0.Principals",
                c => new
                    {
                        ProductId = c.Int(nullable: false, identity: true),
                        Id = c.String(maxLength: 4000),
                        ParentId = c.String(maxLength: 4000),
                        NumericCode = c.Decimal(precision: 15, scale: 5),
                        Name = c.String(maxLength: 4000),
                        Description = c.Double(),
                        Sequence = c.Double(nullable: false),
                        Level = c.Int(nullable: false),
                        Img = c.Int(),
                        IsVisible = c.Int(),
                        IsImmutable = c.Int(),
                        Remark = c.String(maxLength: 4000),
                        Password = c.String(),
                        Principal_Id = c.Int(),
                    })
                .PrimaryKey(t => t.ProductId)
                .ForeignKey("Grassland.Enterprise_4_0_0_0.Principals", t => t.Principal_Id)
                .Index(t => t.Principal_Id);
            
            // Persons repeats every Principals column, including Password and the nullable
            // Principal_Id, and then adds its own. Its Principal_Id references Principals, not
            // Persons. BirthDate and Sex are declared non-nullable, so an insert must provide
            // both, while Code, Mobile, Tel and Email may be null.
            CreateTable(
                "Grassland.Enterprise_4_0_0_0.Persons",
                c => new
                    {
                        ProductId = c.Int(nullable: false, identity: true),
                        Id = c.String(maxLength: 4000),
                        ParentId = c.String(maxLength: 4000),
                        NumericCode = c.Decimal(precision: 15, scale: 5),
                        Name = c.String(maxLength: 4000),
                        Description = c.Double(),
                        Sequence = c.Double(nullable: false),
                        Level = c.Int(nullable: false),
                        Img = c.Int(),
                        IsVisible = c.Int(),
                        IsImmutable = c.Int(),
                        Remark = c.String(maxLength: 4000),
                        Password = c.String(),
                        Principal_Id = c.Int(),
                        Code = c.String(),
                        BirthDate = c.DateTime(nullable: false),
                        Mobile = c.String(),
                        Tel = c.String(),
                        Email = c.String(),
                        Sex = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ProductId)
                .ForeignKey("Grassland.Enterprise_4_0_0_0.Principals", t => t.Principal_Id)
                .Index(t => t.Principal_Id);
            
            // Each job row links exactly one organisation to exactly one person, and both keys are
            // required. The two indexes are separate and non-unique, so the same person and
            // organisation pair can appear in several rows. JobType is a required integer.
            CreateTable(
                "Grassland.Enterprise_4_0_0_0.Jobs",
                c => new
                    {
                        ProductId = c.Int(nullable: false, identity: true),
                        Id = c.String(maxLength: 4000),
                        ParentId = c.String(maxLength: 4000),
                        NumericCode = c.Decimal(precision: 15, scale: 5),
                        Name = c.String(maxLength: 4000),
                        Description = c.Double(),
                        Sequence = c.Double(nullable: false),
                        Level = c.Int(nullable: false),
                        Img = c.Int(),
                        IsVisible = c.Int(),
                        IsImmutable = c.Int(),
                        Remark = c.String(maxLength: 4000),
                        OrganisationId = c.Int(nullable: false),
                        PersonId = c.Int(nullable: false),
                        JobType = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ProductId)
                .ForeignKey("Grassland.Enterprise_4_0_0_0.Organisations", t => t.OrganisationId)
                .ForeignKey("Grassland.Enterprise_4_0_0_0.Persons", t => t.PersonId)
                .Index(t => t.OrganisationId)
                .Index(t => t.PersonId);
            
            // Each position belongs to one required organisation. Unlike Jobs, this table has no
            // person column.
            CreateTable(
                "Grassland.Enterprise_4_0_0_0.Positions",
                c => new
                    {
                        ProductId = c.Int(nullable: false, identity: true),
                        Id = c.String(maxLength: 4000),
                        ParentId = c.String(maxLength: 4000),
                        NumericCode = c.Decimal(precision: 15, scale: 5),
                        Name = c.String(maxLength: 4000),
                        Description = c.Double(),
                        Sequence = c.Double(nullable: false),
                        Level = c.Int(nullable: false),
                        Img = c.Int(),
                        IsVisible = c.Int(),
                        IsImmutable = c.Int(),
                        Remark = c.String(maxLength: 4000),
                        OrganisationId = c.Int(nullable: false),
                        PositionType = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ProductId)
                .ForeignKey("Grassland.Enterprise_4_0_0_0.Organisations", t => t.OrganisationId)
                .Index(t => t.OrganisationId);
            
            // Roles carries two foreign keys. SystemId is required, and Principal_Id is nullable,
            // so a role may exist without any principal link. While a role references a principal
            // or a system, that row cannot be deleted, because neither key cascades.
            CreateTable(
                "Grassland.Enterprise_4_0_0_0.Roles",
                c => new
                    {
                        ProductId = c.Int(nullable: false, identity: true),
                        Id = c.String(maxLength: 4000),
                        ParentId = c.String(maxLength: 4000),
                        NumericCode = c.Decimal(precision: 15, scale: 5),
                        Name = c.String(maxLength: 4000),
                        Description = c.Double(),
                        Sequence = c.Double(nullable: false),
                        Level = c.Int(nullable: false),
                        Img = c.Int(),
                        IsVisible = c.Int(),
                        IsImmutable = c.Int(),
                        Remark = c.String(maxLength: 4000),
                        SystemId = c.Int(nullable: false),
                        XRank = c.Int(nullable: false),
                        YRank = c.Int(nullable: false),
                        Anchor = c.String(),
                        Principal_Id = c.Int(),
                    })
                .PrimaryKey(t => t.ProductId)
                .ForeignKey("Grassland.Enterprise_4_0_0_0.Principals", t => t.Principal_Id)
                .ForeignKey("Grassland.Enterprise_4_0_0_0.Systems", t => t.SystemId)
                .Index(t => t.SystemId)
                .Index(t => t.Principal_Id);
            
        }
        
        /// <summary>
        /// Reverts Up in three phases: foreign keys first, then indexes, then tables. Constraints
        /// must go first because a table cannot be dropped while another table's foreign key still
        /// refers to it. For example, Systems can only be dropped after the Menus, Organisations
        /// and Roles constraints on SystemId are removed.
        /// </summary>
        public override void Down()
        {
            // Foreign keys are dropped in exact reverse of their creation in Up, starting with the
            // two on Roles. Each one is identified by dependent table, column and principal table,
            // and these must match Up for the constraint to be found.
            DropForeignKey("Grassland.Enterprise_4_0_0_0.Roles", "SystemId", "Grassland.Enterprise_4_0_0_0.Systems");
            DropForeignKey("Grassland.Enterprise_4_0_0_0.Roles", "Principal_Id", "Grassland.Enterprise_4_0_0_0.Principals");
            DropForeignKey("Grassland.Enterprise_4_0_0_0.Positions", "OrganisationId", "Grassland.Enterprise_4_0_0_0.Organisations");
            DropForeignKey("Grassland.Enterprise_4_0_0_0.Jobs", "PersonId", "Grassland.Enterprise_4_0_0_0.Persons");
            DropForeignKey("Grassland.Enterprise_4_0_0_0.Jobs", "OrganisationId", "Grassland.Enterprise_4_0_0_0.Organisations");
            DropForeignKey("Grassland.Enterprise_4_0_0_0.Persons", "Principal_Id", "Grassland.Enterprise_4_0_0_0.Principals");
            // The self-reference of Principals is dropped like every other constraint, before any
            // table goes.
            DropForeignKey("Grassland.Enterprise_4_0_0_0.Principals", "Principal_Id", "Grassland.Enterprise_4_0_0_0.Principals");
            DropForeignKey("Grassland.Enterprise_4_0_0_0.Organisations", "SystemId", "Grassland.Enterprise_4_0_0_0.Systems");
            DropForeignKey("Grassland.Enterprise_4_0_0_0.AccessRights", "MenuId", "Grassland.Enterprise_4_0_0_0.Menus");
            DropForeignKey("Grassland.Enterprise_4_0_0_0.Menus", "SystemId", "Grassland.Enterprise_4_0_0_0.Systems");
            // Each index dropped here matches one Index call in Up, named by table and column
            // array. There are ten in all, one for each foreign key column.
            DropIndex("Grassland.Enterprise_4_0_0_0.Roles", new[] { "Principal_Id" });
            DropIndex("Grassland.Enterprise_4_0_0_0.Roles", new[] { "SystemId" });
            DropIndex("Grassland.Enterprise_4_0_0_0.Positions", new[] { "OrganisationId" });
            DropIndex("Grassland.Enterprise_4_0_0_0.Jobs", new[] { "PersonId" });
            DropIndex("Grassland.Enterprise_4_0_0_0.Jobs", new[] { "OrganisationId" });
            DropIndex("Grassland.Enterprise_4_0_0_0.Persons", new[] { "Principal_Id" });
            DropIndex("Grassland.Enterprise_4_0_0_0.Principals", new[] { "Principal_Id" });
            DropIndex("Grassland.Enterprise_4_0_0_0.Organisations", new[] { "SystemId" });
            DropIndex("Grassland.Enterprise_4_0_0_0.AccessRights", new[] { "MenuId" });
            DropIndex("Grassland.Enterprise_4_0_0_0.Menus", new[] { "SystemId" });
            // Tables are dropped in reverse creation order, so dependents such as Roles, Positions
            // and Jobs go before the Persons, Principals and Organisations tables they referenced.
            DropTable("Grassland.Enterprise_4_0_0_0.Roles");
            DropTable("Grassland.Enterprise_4_0_0_0.Positions");
            DropTable("Grassland.Enterprise_4_0_0_0.Jobs");
            DropTable("Grassland.Enterprise_4_0_0_0.Persons");
            DropTable("Grassland.Enterprise_4_0_0_0.Principals");
            DropTable("Grassland.Enterprise_4_0_0_0.Organisations");
            DropTable("Grassland.Enterprise_4_0_0_0.AccessRights");
            DropTable("Grassland.Enterprise_4_0_0_0.Systems");
            // Menus is dropped last because Up created it first. Its foreign key to Systems has
            // already been removed above, so its place after Systems causes no conflict.
            DropTable("Grassland.Enterprise_4_0_0_0.Menus");
        }
    }
}
