using Grassland.Enterprise.Domain;
using System.Collections.Generic;

namespace ObsaLin.Applications
{
    /// <summary>
    /// عينة لعرض تحرير بنود مذكرة الائتمان
    /// </summary>
    public class CreditNoteLinesEditVSample
    {
        /// <summary>
        /// قائمة بنود مذكرة الائتمان
        /// </summary>
        public List<CreditNoteLineVM> CreditNoteLines { get; set; }

        /// <summary>
        /// مُنشئ عينة عرض تحرير بنود مذكرة الائتمان
        /// </summary>
        public CreditNoteLinesEditVSample()
        {
            // Design-time data: one line with quantity and price, one without, and one with no
            // item code, covering the partly filled cases the grid has to show.
            CreditNoteLines = new List<CreditNoteLineVM>()
            {
                new CreditNoteLineVM(new CreditNoteLine(){ No = 1, Item = "Item 1", Description = "Description for 1" ,Quantity = 16 , UnitValue = 20}),
                new CreditNoteLineVM(new CreditNoteLine(){ No = 2, Item = "Item 2", Description = "Description for 2" }),
                new CreditNoteLineVM(new CreditNoteLine(){ No = 3, Description = "Description" }),
            };
        }
    }
}
