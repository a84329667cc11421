/*
 * Configures a vendor merge table and maps each merge row to a Vendor. Rows with a nonzero Id load
 * the existing vendor, and a blank Name on such a row flags it for deletion. Any other row
 * produces a new Vendor. saveItem then submits or deletes the vendor according to the row's Result
 * and records the outcome in the row's Status.
 */
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Business;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Enterprise.Domain;

namespace Grassland.Enterprise.Applications
{
    public class VendorRecordMerger : RecordMerger<Vendor>
    {
        [Dependency]
        public IServiceBase<Vendor> Vendors { get; set; }

        public VendorRecordMerger(IConfigurationManager configurationManager)
        {
            // Id and Name carry disabled reasons; the other columns are set without one.
            this.recordTable
                .SetColumn(x => x.Id, disabledReason: "Do not remove")
                .SetColumn(x => x.Name, disabledReason: "Empty to delete")
                .SetColumn(x => x.PhonePrimary)
                .SetColumn(x => x.PhoneAlternative)
                .SetColumn(x => x.Fax)
                .SetColumn(x => x.Email)
                .SetColumn(x => x.ContactPerson)
                .SetColumn(x => x.Address)
                .SetColumn(x => x.ShippingAddress)
                .SetColumn(x => x.Remark)
                ;
        }

        protected override Vendor retrieveItem(RecordMergeRow<Vendor> row, out bool isNew, out bool toDelete)
        {
            isNew = false;
            toDelete = false;
            // The int cast runs before the string test, so an Id that is neither DBNull nor a
            // boxed int throws instead of counting as new.
            if (row.DataRow["Id"] != null && row.DataRow["Id"] != System.DBNull.Value && (int)row.DataRow["Id"] != 0 && !string.IsNullOrEmpty(row.DataRow["Id"].ToString()))
            {
                // Example: Id 12 with an empty Name loads vendor 12 and sets toDelete; Id 12 with
                // a non-empty Name just loads it.
                if (row.DataRow["Name"] == null || string.IsNullOrEmpty(row.DataRow["Name"].ToString()))
                    toDelete = true;
                // The service is queried with the Id's string form.
                return Vendors.GetItem(row.DataRow["Id"].ToString());
            }
            else
            {
                // A null, DBNull or 0 Id means the row is not yet stored.
                isNew = true;
                return new Vendor();
            }
        }

        protected override void saveItem(Vendor item, RecordMergeRow<Vendor> row)
        {
            // Any Result other than Delete is submitted, whether the vendor is new or existing.
            if (row.Result != RecordMergeResult.Delete)
            {
                Vendors.Submit(item);
                row.Status = RecordMergeRowStatus.Saved;
            }
            else
            {
                Vendors.Delete(item);
                row.Status = RecordMergeRowStatus.Deleted;
            }
        }


    }
}
