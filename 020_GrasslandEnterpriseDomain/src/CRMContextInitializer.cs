/*
 * Brings the CRM database up to its latest Entity Framework migration when initialized.
 */
namespace Grassland.Enterprise.Domain
{
    using System.Data.Entity;
    using Grassland.Enterprise.Domain.CRMContextMigrations;

    public class CRMContextInitializer : MigrateDatabaseToLatestVersion<CRMDataContext, Configuration>
    {
    }
}
