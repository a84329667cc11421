namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.1-30610")]
    public sealed partial class RepaymentAbility : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(RepaymentAbility));
        
        string IMigrationMetadata.Id
        {
            get { return "202006230551577_RepaymentAbility"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
