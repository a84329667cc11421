using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;

namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    /// <summary>
    /// 企业域发布
    /// </summary>
    [GeneratedCode("EntityFramework.Migrations", "6.1.1-30610")]
    public sealed partial class EnterpriseDomainUpdate : DbMigration, IMigrationMetadata
    {
    }
}
