/*
 * Entity Framework context for the CRM data. OnModelCreating makes each invoice line require its
 * invoice and turns off cascade delete on that link. It also maps the product category tree
 * through the nullable ParentCategory_Id key. The DbSet properties expose customers, invoices,
 * sales orders, company profiles, templates, payment data and the other listed entities for
 * querying and saving.
 */
#pragma warning disable 0169, 0414, 0649
namespace Grassland.Enterprise.Domain
{
    using System.Data.Entity;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    using Grassland.Declarative;
    
    using Grassland.Domain;
    
    public partial class CRMContext : BaseContext<CRMContext>
    {
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // InvoiceId is required and never cascades, so deleting an invoice that still has
            // lines fails at the database until those lines are removed first.
            modelBuilder.Entity<Invoice>()
            .HasMany(x => x.InvoiceLines)
            .WithRequired(x => x.Invoice)
            .HasForeignKey(x => x.InvoiceId)
            .WillCascadeOnDelete(false);

            // The category tree, mapped as EnterpriseContext maps it (the two share the tables).
            modelBuilder.Entity<ProductCategory>()
            .HasMany(x => x.ChildCategories)
            .WithOptional(x => x.ParentCategory)
            .HasForeignKey(x => x.ParentCategory_Id);
        }
    
        public DbSet<Customer> Customers { get; set; }
        public DbSet<Invoice> Invoices { get; set; }
        public DbSet<SalesOrder> SalesOrders { get; set; }
        public DbSet<CompanyProfile> CompanyProfiles { get; set; }
        public DbSet<EmailTemplate> EmailTemplates { get; set; }
        public DbSet<InterestEntity> InterestEntities { get; set; }
        public DbSet<PaymentMethod> PaymentMethods { get; set; }

        public DbSet<PaymentTerm> PaymentTerms { get; set; }
    }
}
