namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class EnterpriseUpdate : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(EnterpriseUpdate));
        
        string IMigrationMetadata.Id
        {
            get { return "201412100723197_EnterpriseUpdate"; }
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
