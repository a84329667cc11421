namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.1-30610")]
    public sealed partial class StockMovement_PurchaseInvoice_DeliveryNote : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(StockMovement_PurchaseInvoice_DeliveryNote));
        
        string IMigrationMetadata.Id
        {
            get { return "201605190313047_StockMovement_PurchaseInvoice_DeliveryNote"; }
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
