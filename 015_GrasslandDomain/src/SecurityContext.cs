/*
 * An Entity Framework context over users, roles, applications and profiles, which adds explicit
 * configuration for how roles and users link to their application.
 */
namespace Grassland.Domain
{
    using System.Data.Entity;

    public class SecurityContext : BaseContext<SecurityContext>
    {
        public DbSet<User> Users { get; set; }

        public DbSet<Role> Roles { get; set; }

        public DbSet<Application> Applications { get; set; }

        public DbSet<Profile> Profiles { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Each Role must reference an Application. WithMany() declares no inverse navigation
            // for this link, and with cascade delete turned off, deleting an Application does not
            // delete its roles through the database.
            modelBuilder.Entity<Role>().HasRequired(x => x.Application).WithMany().WillCascadeOnDelete(false);
            modelBuilder.Entity<User>().HasRequired(x => x.Application).WithMany().WillCascadeOnDelete(false);
        }
    }
}
