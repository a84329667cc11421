/*
 * Configures a RecordMerger for customers. The constructor declares which Customer properties
 * become table columns. The two overrides decide for each row whether to create or delete a
 * customer, then submit or delete it through the injected Customers service.
 */
using Grassland.Business;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System.Data;

namespace Grassland.Enterprise.Applications
{
    public class CustomerRecordMerger : RecordMerger<Customer>
    {

        [Dependency]
        public IServiceBase<Customer> Customers { get; set; }

        public CustomerRecordMerger(IConfigurationManager configurationManager)
        {
            // Columns are declared in this order, and ShippingAddress gets a text-wrapping cell
            // widget.
            this.recordTable
                .SetColumn(x => x.Id)
                .SetColumn(x => x.Name)
                .SetColumn(x => x.Address)
                .SetColumn(x => x.PhonePrimary)
                .SetColumn(x => x.PhoneAlternative)
                .SetColumn(x => x.Fax)
                .SetColumn(x => x.Email)
                .SetColumn(x => x.Remark)
                .SetColumn(x => x.ShippingAddress, cellWidget: "dataGridTextWrappingBlock")
                .SetColumn(x => x.ContactPerson);
        }

        protected override Customer retrieveItem(RecordMergeRow<Customer> row, out bool isNew, out bool toDelete)
        {
            Customer result = new Customer();
            isNew = false;
            toDelete = false;

            // A row whose Name cell is null or empty is marked for deletion, and any other row is
            // treated as new; for example, Name "" gives toDelete true and isNew false. Either way
            // a fresh empty Customer is returned.
            if (row.DataRow["Name"] == null || string.IsNullOrEmpty(row.DataRow["Name"].ToString()))
            {
                toDelete = true;
            }
            else
            {
                isNew = true;
            }

            return result;
        }

        /// <summary>
        /// Deleted rows get status Deleted, every other row is submitted and marked Saved.
        /// </summary>
        protected override void saveItem(Customer item, RecordMergeRow<Customer> row)
        {
            // The branch follows row.Result, which is set outside this method, not the toDelete
            // flag from retrieveItem.
            if (row.Result != RecordMergeResult.Delete)
            {
                this.Customers.Submit(item);
                row.Status = RecordMergeRowStatus.Saved;
            }
            else
            {
                this.Customers.Delete(item);
                row.Status = RecordMergeRowStatus.Deleted;
            }
        }
    }
}
