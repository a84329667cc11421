/*
 * Detail view model for one material return note. It sets includes to the path
 * MaterialReturnNoteLines.RawMaterial, built with nameof so that a property rename fails at
 * compile time.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation.DTO;
using Grassland.MRP.Common;
using Microsoft.Practices.Unity;

namespace Grassland.MRP.Applications
{
    public class MRNVM : GrasslandDetailVM<MaterialReturnNote>
    {
        public MRNVM()
        {
            includes = new[] { $"{nameof(Model.MaterialReturnNoteLines)}.{nameof(MaterialReturnNoteLine.RawMaterial)}" };
        }
    }
}
