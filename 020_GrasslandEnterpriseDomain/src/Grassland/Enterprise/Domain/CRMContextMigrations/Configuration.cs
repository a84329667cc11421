/*
 * Sets up Entity Framework migrations for CRMDataContext, with automatic migrations turned on and
 * migration classes kept in CRMContextMigrations.
 */
using System.Data.Entity.Migrations;

namespace Grassland.Enterprise.Domain.CRMContextMigrations
{
  public sealed class Configuration : DbMigrationsConfiguration<CRMDataContext>
  {
    public Configuration()
    {
      AutomaticMigrationsEnabled = true;
      MigrationsDirectory = "CRMContextMigrations";
    }

    protected override void Seed(CRMDataContext context)
    {
    }
  }
}
