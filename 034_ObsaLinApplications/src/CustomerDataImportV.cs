/*
 * Binds an import view to the customer import view model, and declares the columns of one imported
 * customer: eight text fields, two of them shown under display names.
 */
using Grassland.Applications;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain;

namespace ObsaLin.Applications
{
    public class CustomerDataImportV : DataImportV
    {
        public CustomerDataImportV(CustomerDataImportVM vm)
        {
            this.DataContext = vm;
        }
    }

    public class CustomerImport
    {
        public string Name { get; set; }

        /// <summary>
        /// The display name gives this column a label with spaces and parentheses, which a property
        /// name cannot hold.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Phone (Primary)")]
        public string PhonePrimary { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Phone (Alternative)")]
        public string PhoneAlternative { get; set; }

        public string ContactPerson { get; set; }

        public string Email { get; set; }

        public string Fax { get; set; }

        public string Address { get; set; }

        public string ShippingAddress { get; set; }
    }


}
