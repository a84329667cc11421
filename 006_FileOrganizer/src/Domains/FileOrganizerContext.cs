/*
 * Defines the Entity Framework 6 database context, with one DbSet per stored entity type. It also
 * defines an initializer that migrates the database to the latest version.
 */
using Grassland.Domain;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace FileOrganizer.Domains
{
    public class FileOrganizerContext : BaseContext<FileOrganizerContext>
    {
        public System.Data.Entity.DbSet<FileOrganizerGroupUnit> FileOrganizerGroupUnits { get; set; }
        public System.Data.Entity.DbSet<FileOrganizerConfiguration> FileOrganizerConfigurations { get; set; }
        public System.Data.Entity.DbSet<UserGroup> UserGroups { get; set; }
        public System.Data.Entity.DbSet<NorrilorUser> NorrilorUsers { get; set; }
        public System.Data.Entity.DbSet<AccessRight> AccessRights { get; set; }
        public System.Data.Entity.DbSet<AccessControlDetail> AccessControlDetails { get; set; }
        public System.Data.Entity.DbSet<VersionControlDetail> VersionControlDetails { get; set; }
        public System.Data.Entity.DbSet<NotificationControlDetail> NotificationControlDetails { get; set; }
        public System.Data.Entity.DbSet<AuditLog> AuditLogs { get; set; }

        public System.Data.Entity.DbSet<SharedItem> SharedItems { get; set; }
        public System.Data.Entity.DbSet<ServerConnection> ServerConnections { get; set; }

        protected override void OnModelCreating(System.Data.Entity.DbModelBuilder modelBuilder)
        {
            // The base configuration runs first, so the group-unit mapping below is added after
            // whatever the base context sets up.
            base.OnModelCreating(modelBuilder);

            // Maps Parent as an optional-to-optional relationship with no navigation property on
            // the other end, so a group unit may exist without a parent.
            modelBuilder.Entity<FileOrganizerGroupUnit>()
                .HasOptional(f => f.Parent).WithOptionalDependent();
        }
    }

    /// <summary>
    /// When set as the context's initializer, applies any pending Code First migrations defined
    /// through Configuration.
    /// </summary>
    public class FileOrganizerContextInitializer
        : System.Data.Entity.MigrateDatabaseToLatestVersion<FileOrganizerContext, Configuration>
    {
    }
}
