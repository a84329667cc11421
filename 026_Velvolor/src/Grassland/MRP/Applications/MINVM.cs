/*
 * Detail view model for a material issue note that asks for each note line's raw material to be
 * loaded along with the note.
 */
using ObsaLin.Common;
using Grassland.Declarative;
using Microsoft.Practices.Prism;
using Grassland.Enterprise.Domain;
using Microsoft;
using Microsoft.Practices.Unity;
using Grassland.Applications;

namespace Grassland.MRP.Applications
{
    public class MINVM : GrasslandDetailVM<MaterialIssueNote>
    {
        public MINVM()
            : base()
        {
            this.includes = new string[] { "MaterialIssueNoteLines.RawMaterial" };
        }
    }
}
