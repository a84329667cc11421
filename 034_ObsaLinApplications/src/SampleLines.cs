/*
 * Provides sample invoice lines for binding. GenerateSample replaces Model with a new two-line
 * SampleLinesModel and raises the change notification itself, because Model is a plain
 * auto-property.
 */
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.Generic;
using Grassland.Enterprise.Domain;

namespace ObsaLin.Applications
{
    public class SampleLines : NotificationObject
    {
        public SampleLinesModel Model { get; set; }

        public void GenerateSample()
        {
            Model = new SampleLinesModel()
            {
                InvoiceLines = new List<InvoiceLine>()
                {
                    new InvoiceLine()
                    {
                        // The two lines are numbered 1 and 2, with quantities of 13 and 7 PCS at
                        // unit values of 14.53 and 7.69.
                        No = 1,
                        Item = "ITEM01", 
                        Description = "Sample Item 01",
                        Quantity = 13,
                        Unit = "PCS",
                        UnitValue = 14.53m
                    },
                    new InvoiceLine()
                    {
                        No = 2,
                        Item = "ITEM02", 
                        Description = "Sample Item 02",
                        Quantity = 7,
                        Unit = "PCS",
                        UnitValue = 7.69m
                    }
                }
            };
            // Needed because assigning Model raises nothing; without this call, bound views keep
            // showing the old lines.
            this.RaisePropertyChanged(() => Model);
        }
    }
}
