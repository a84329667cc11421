/*
 * Supplies sample invoice list data for use in place of a live view model.
 */
using System;
using System.Collections.Generic;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;

namespace ObsaLin.Applications
{
    public class InvoicesVSample
    {
        public List<InvoiceListItem> Items
        {
            get
            {
                // Each read builds a new list holding one partly paid invoice: 19.35 still owed
                // out of 100.38, dated today and updated now.
                return new List<InvoiceListItem>() {
                                                        new InvoiceListItem() {
                                                            DocumentId = "INV 00401",
                                                            Date = DateTime.Today,
                                                            CustomerName = "Sample Trading Co",
                                                            Status = InvoiceStatus.PartialPaid,
                                                            Total = 100.38M,
                                                            Balance = 19.35M,
                                                            UpdatedDate = DateTime.Now
                                                        }
                                                };
            }
        }
    }
}
