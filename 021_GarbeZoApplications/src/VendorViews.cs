/*
 * Vendor screens: a list whose name column links to the read-only view, an edit form and a
 * read-only form, each a WorkV whose fields are set up by its view model. The list view model is
 * given the view and edit view types to open. The edit view model prefills a new vendor from the
 * navigation query before the base class finishes creating it.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Dynamics.Controls;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;

namespace GarbeZo.Applications
{
    /// <summary>
    /// Vendor list (also the select view of VendorSearchVM).
    /// </summary>
    public class VendorsV : ListV
    {
    }

    [AutoCommands]
    public class VendorsVM : ListVM<Vendor>
    {
        public VendorsVM()
            : base(typeof(VendorV), typeof(VendorEditV))
        {
            // The Name column is a link bound to ViewCommand, so clicking a vendor's name opens
            // it; the other columns show contact, phone under the header Phone, email and address.
            SetColumn(x => x.Name, columnTemplate: DataGridColumnHelper.GenerateLink("Name", "Name", "ViewCommand", 200))
                .SetColumn(x => x.ContactPerson)
                .SetColumn(x => x.PhonePrimary, "Phone")
                .SetColumn(x => x.Email)
                .SetColumn(x => x.Address, width: -1);
        }
    }

    /// <summary>
    /// Vendor form; opened with "new" it takes name, contact person, phone and address from the
    /// query (as the purchase order form passes them).
    /// </summary>
    public class VendorEditV : WorkV
    {
        public VendorEditV()
        {
            AutoField.SetFieldType(this, GenerationType.Edit);
        }
    }

    public class VendorEditVM : WorkVM<Vendor>
    {
        public VendorEditVM()
        {
            AddField(() => Model.Name, 6)
                .AddField(() => Model.ContactPerson, 6, true)
                .AddField(() => Model.PhonePrimary)
                .AddField(() => Model.PhoneAlternative)
                .AddField(() => Model.Fax)
                .AddField(() => Model.Email)
                .AddField(() => Model.Address, 6, true, 0, 90)
                .AddField(() => Model.ShippingAddress, 6, false, 0, 90)
                .AddField(() => Model.Remark, 12, true, 0, 60);
        }

        protected override void modelCreated(UriQuery query)
        {
            // Query values are copied before base.modelCreated runs, so the base step already sees
            // the prefilled name, contact, phone and address.
            Model.Name = query["name"];
            Model.ContactPerson = query["contactperson"];
            Model.PhonePrimary = query["phone"];
            Model.Address = query["address"];
            base.modelCreated(query);
        }
    }

    /// <summary>
    /// Read-only vendor form.
    /// </summary>
    public class VendorV : WorkV
    {
        public VendorV()
        {
            AutoField.SetFieldType(this, GenerationType.Display);
            // The read-only form hides the accept and reject panel, since it has nothing to save.
            acceptRejectPanel.Visibility = System.Windows.Visibility.Collapsed;
        }
    }

    public class VendorVM : WorkVM<Vendor>
    {
        public VendorVM()
        {
            AddField(() => Model.Name, 6)
                .AddField(() => Model.ContactPerson, 6, true)
                .AddField(() => Model.PhonePrimary)
                .AddField(() => Model.Email)
                .AddField(() => Model.Address, 6, true, 0, 90)
                .AddField(() => Model.Remark, 6, false, 0, 90);
        }
    }
}
