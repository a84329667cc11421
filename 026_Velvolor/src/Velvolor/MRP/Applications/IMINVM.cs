using Microsoft.Practices.Unity;
using Velvolor.Enterprise.Domain;

namespace Velvolor.MRP.Applications
{
    public class IMINVM : Velvolor.Applications.VelvolorDetailVM<IndirectMaterialIssueNote>
    {
        public IMINVM()
        {
            // Lines are loaded together with the note so the detail view can list them.
            includes = new string[] { "IndirectMaterialIssueNoteLines" };
        }
    }
}
