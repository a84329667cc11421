/*
 * Configures Entity Framework migrations for FileOrganizerContext and seeds reference data. The
 * constructor turns on automatic migrations and lets them drop data. Seed then upserts three
 * access rights and two user groups keyed by name, so running it again updates matching rows
 * instead of duplicating them.
 */
using System.Data.Entity.Migrations;
using Grassland.Domain;

namespace FileOrganizer.Domains
{
    public class Configuration : DbMigrationsConfiguration<FileOrganizerContext>
    {
        public Configuration()
        {
            // With this set, an automatic migration that would remove columns or tables runs
            // instead of failing, so existing data can be lost.
            AutomaticMigrationDataLossAllowed = true;
            AutomaticMigrationsEnabled = true;
        }

        protected override void Seed(FileOrganizerContext context)
        {
            // AddOrUpdate matches on Name: a seeded right whose name already exists is updated, so
            // renaming one here adds a new row and leaves the old one in place.
            context.AccessRights.AddOrUpdate(x => x.Name, new AccessRight[]
            {
                new AccessRight()
                {
                    Name = "Full Read & Write",

                    Type = AccessRightType.FullAccess,

                    Audit = new GrasslandAudit()
                    {
                        UpdatedBy = "Norrilor",

                        CreatedBy = "Norrilor"
                    },
                },

                new AccessRight()
                {
                    Name = "Full Write",

                    Type = AccessRightType.WriteAccess,

                    Audit = new GrasslandAudit()
                    {
                        UpdatedBy = "Norrilor",

                        CreatedBy = "Norrilor"
                    },
                },

                new AccessRight()
                {
                    Name = "Full Read",

                    Type = AccessRightType.ReadAccess,

                    Audit = new GrasslandAudit()
                    {
                        UpdatedBy = "Norrilor",

                        CreatedBy = "Norrilor"
                    },
                },
            });

            // The same name-keyed upsert for the SuperUser and Everyone groups; they carry the
            // same audit user as the rights above.
            context.UserGroups.AddOrUpdate(x => x.Name, new UserGroup[]
            {
                new UserGroup()
                {
                    Name = "SuperUser",

                    Audit = new GrasslandAudit()
                    {
                        UpdatedBy = "Norrilor",

                        CreatedBy = "Norrilor"
                    },

                },

                new UserGroup()
                {
                    Name = "Everyone",

                    Audit = new GrasslandAudit()
                    {
                        UpdatedBy = "Norrilor",

                        CreatedBy = "Norrilor"
                    }
                }
            });
        }
    }
}
