/*
 * Supplies fixed sample data: one Invoice and five generation rows with assorted frequencies and
 * statuses, all dated today.
 */
using Grassland.Enterprise.Domain;
using System;
using System.Collections.Generic;

namespace ObsaLin.Applications
{
    public class InvoiceGenerationVSample
    {
        private Invoice invoice;

        public InvoiceGenerationVSample()
        {
            this.invoice = new Invoice();
            // Only the Saved row below references this invoice, so it is the only row that carries
            // a document id.
            this.invoice.Document.DocumentId = "INV 00002";
        }

        public IEnumerable<DocumentGenerationVM> GeneratedInvoices
        {
            get
            {
                // A new list is built on each read, and the four rows other than Saved leave Model
                // unset.
                return new List<DocumentGenerationVM>
                {
                    new DocumentGenerationVM{ForDate = DateTime.Today, Frequency = RecurringFrequency.Daily, Status = GenerationStatus.Ready},
                    new DocumentGenerationVM{ForDate = DateTime.Today, Frequency = RecurringFrequency.Monthly, Status = GenerationStatus.Generating},
                    new DocumentGenerationVM{ForDate = DateTime.Today, Frequency = RecurringFrequency.Weekly, Status = GenerationStatus.Pending},
                    new DocumentGenerationVM{ForDate = DateTime.Today, Frequency = RecurringFrequency.Weekly, Status = GenerationStatus.Saving},
                    new DocumentGenerationVM{ForDate = DateTime.Today, Frequency = RecurringFrequency.Weekly, Status = GenerationStatus.Saved, Model = this.invoice }
                };
            }
        }
    }
}
