/*
 * View class for credit note actions, marked with a contextual ribbon attribute carrying the label
 * Credit Note and the color Orange.
 */
using Grassland.Declarative;
using Grassland.Applications;
using Grassland.Infrastructure;

namespace ObsaLin.Applications
{
    [RibbonContextual("Credit Note", "Orange")]
    public class CreditNoteActionV : ActionV
    {
        public CreditNoteActionV()
        {
           
        }
    }
}
