namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.1-30610")]
    public sealed partial class salesorderinvoicearchive : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(salesorderinvoicearchive));
        
        string IMigrationMetadata.Id
        {
            get { return "201504120258089_salesorderinvoice-archive"; }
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
