/*
 * Stores the access permissions for one type name, in the data context named "Data".
 */
using Grassland.Declarative;
using Grassland.Foundation;

namespace Grassland.Domain
{
	[DataContextName(Name = "Data")]
    public class RestrictedAccessSetting: GrasslandStandardEntity
    {
        public string TypeFullName { get; set; }

        public AccessPermission Permissions { get; set; }
    }
}
