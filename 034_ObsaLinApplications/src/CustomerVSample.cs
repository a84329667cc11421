/*
 * Provides fixed design-time data shaped like CustomerVM's Model, Statements and Aging properties,
 * so a designer can bind to the same property names. Each getter builds a new object on every
 * read, so any change made to a returned object is lost on the next read. The values are
 * placeholders that fill multi-line address and remark fields, a single statement line and all six
 * aging buckets.
 */
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using System;
using System.Collections.Generic;

namespace ObsaLin.Applications
{
    public class CustomerVSample
    {
        public Customer Model
        {
            get
            {
                // The address and remark values contain \n line breaks, so the multi-line layout
                // shows up in the designer.
                return new Customer
                {
                    Name ="Contoso Trading",
                    ContactPerson = "Mr John Doe",
                    PhonePrimary = "000-000 0000",
                    PhoneAlternative = "012-345 6789",
                    Email = "sales@contoso.example",
                    Fax = "123-456 7890",
                    Address = "1, Sample Street,\nSample Town,\n00000 Sample City,\n Sample State.",
                    ShippingAddress = "1, Sample Street,\nSample Town,\n00000 Sample City,\n Sample State.",
                    Remark = "This is sample remark. This is a very very very very long Remark. It could be endless.\nRemark 2\nRemark3",
                };
            }
        }

        public List<CustomerStatementofAccountItem> Statements
        {
            get
            {
                return new List<CustomerStatementofAccountItem>
                {
                    new CustomerStatementofAccountItem
                    {
                        // A single invoice entry whose Debit and Balance are both 53.51, enough to
                        // fill one row of the statement grid.
                        DocumentId = "INV 00020",
                        Date = DateTime.Today,
                        Description = "Invoice",
                        Debit = 53.51m,
                        Balance = 53.51m,
                    }
                };
            }
        }

        public AgingAccountItem Aging
        {
            get
            {
                // All six aging buckets are filled, with values that add up to 2154.08 across
                // them.
                return new AgingAccountItem
                {
                    BelowThirty = 30.55m,
                    Sixty = 43.66m,
                    Ninety = 1245.77m,
                    HundredTweenty = 36.53m,
                    HundredFifty = 44.25m,
                    AboveHundredFifty = 753.32m,
                };
            }
        }
    }
}
