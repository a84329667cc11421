using System.Data.Entity;
using System.Data.Entity.Migrations;
using Grassland.Domain;

namespace Grassland.Business.FNB.Domains
{
    /// <summary>
    /// The FNB data ("FNBData"): layouts and their tables, in the GrasslandConnection database.
    /// Its tables are made and kept up to date by automatic migrations on first use.
    /// </summary>
    public class FNBContext : BaseContext<FNBContext>
    {
        static FNBContext()
        {
            Database.SetInitializer(new MigrateDatabaseToLatestVersion<FNBContext, FNBContextConfiguration>());
        }

        public FNBContext()
        {
        }

        public DbSet<Layout> Layouts { get; set; }

        public DbSet<OrderPoint> OrderPoints { get; set; }
    }

    public sealed class FNBContextConfiguration : DbMigrationsConfiguration<FNBContext>
    {
        public FNBContextConfiguration()
        {
            AutomaticMigrationsEnabled = true;
        }
    }
}
