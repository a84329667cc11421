/*
 * Data context whose OnModelCreating adds no mappings and only runs GrasslandDataContext's model
 * setup.
 */
#pragma warning disable 0169, 0414, 0649
namespace Grassland.Enterprise.Domain
{
    using System.Data.Entity;
    
    using Grassland.Domain;
    
    public partial class CRMDataContext : GrasslandDataContext
    {
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
        }
    }
}
