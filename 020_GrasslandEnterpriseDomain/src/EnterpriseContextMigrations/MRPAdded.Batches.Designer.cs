namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.1-30610")]
    public sealed partial class MRPAdded : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(MRPAdded));
        
        string IMigrationMetadata.Id
        {
            get { return "202101242132580_MRPAdded"; }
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
