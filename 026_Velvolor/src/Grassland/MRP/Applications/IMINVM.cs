/*
 * Detail view model for one note, which asks its base loader to include the note's lines.
 */
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain;

namespace Grassland.MRP.Applications
{
    public class IMINVM : Grassland.Applications.GrasslandDetailVM<IndirectMaterialIssueNote>
    {
        public IMINVM()
        {
            includes = new string[] { "IndirectMaterialIssueNoteLines" };
        }
    }
}
