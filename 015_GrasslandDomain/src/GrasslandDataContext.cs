/*
 * Defines the main Grassland data context, listing its entity sets and relationship rules, and a
 * migrations configuration that updates the schema automatically.
 */
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Data.Entity.ModelConfiguration;

namespace Grassland.Domain
{
		public sealed class Configuration : DbMigrationsConfiguration<GrasslandDataContext>
		{
    		public Configuration()
    		{
        		AutomaticMigrationsEnabled = true;
        		// Automatic migrations may drop columns or tables, and the data in them, when the
        		// model changes.
        		AutomaticMigrationDataLossAllowed = true;
    		}
        protected override void Seed(GrasslandDataContext context)
        {
        }
    }
    public class GrasslandDataContext : BaseContext<GrasslandDataContext>
    {
        
        public DbSet<DocumentControl> DocumentControls { get; set; }
        
        public DbSet<DocumentTemplate> DocumentTemplates { get; set; }
        
        public DbSet<GeneralSeed> GeneralSeeds { get; set; }
        
        public DbSet<User> Users { get; set; }
        
        public DbSet<Role> Roles { get; set; }
        
        public DbSet<Application> Applications { get; set; }
        
        public DbSet<Profile> Profiles { get; set; }
        
        public DbSet<ConfigurationSetting> ConfigurationSettings { get; set; }
        
        public DbSet<RoleAuthorization> RoleAuthorizations { get; set; }
        
        public DbSet<RestrictedAccessSetting> RestrictedAccessSettings { get; set; }
        
        protected override void OnModelCreating(System.Data.Entity.DbModelBuilder modelBuilder)
        {
            // Each Role and User requires an Application, with no collection on the Application
            // side. Cascade delete is off, so deleting an Application does not delete them, and
            // the database refuses the delete while they still reference it.
            modelBuilder.Entity<Role>().HasRequired(x=>x.Application).WithMany().WillCascadeOnDelete(false);
            modelBuilder.Entity<User>().HasRequired(x => x.Application).WithMany().WillCascadeOnDelete(false);
        }
    }
}
