/*
 * Turns imported customer rows into new Customer records. The override of saving copies one
 * CustomerImport into a fresh Customer, field by field, and passes it to the injected Customers
 * service.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Enterprise.Domain;
using Grassland.POSDevice;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using OfficeOpenXml;
using System.ComponentModel.DataAnnotations;
using System.Windows.Forms;
using Grassland.Enterprise.Common;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Imports customers. The column headers must match the display names of CustomerImport's
    /// properties.
    /// </summary>
    public class CustomerDataImportVM : DataImportVM<CustomerImport>
    {
        /// <summary>
        /// Unity fills this by property injection after the constructor runs, so it is null inside
        /// the constructor and only usable from saving onward.
        /// </summary>
        [Dependency]
        public IServiceBase<Customer> Customers { get; set; }

        /// <summary>
        /// Each row becomes a new Customer on Submit, and nothing here checks for existing records.
        /// An exception marks the row as Error.
        /// </summary>
        protected override void saving(CustomerImport model)
        {
            // Copies exactly these eight fields. A property added to CustomerImport gets a grid
            // column but is not saved unless it is also mapped here.
            Customers.Submit(new Customer 
            {
                Name = model.Name,
                PhonePrimary = model.PhonePrimary,
                PhoneAlternative = model.PhoneAlternative,
                ContactPerson = model.ContactPerson,
                Email = model.Email,
                Fax = model.Fax,
                Address = model.Address,
                ShippingAddress = model.ShippingAddress
            });
        
        }
    }
}
