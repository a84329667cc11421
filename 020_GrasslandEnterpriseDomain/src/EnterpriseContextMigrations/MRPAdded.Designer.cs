using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;
namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.1.1-30610")]
    public sealed partial class MRPAdded : DbMigration, IMigrationMetadata
    {

    }
}
