using System;
using Grassland.Foundation;

namespace Grassland.Declarative
{
    /// <summary>
    /// The permissions a rule stands for, or the types whose permissions it stands for.
    /// </summary>
    public class PermissionAccessAttribute : Attribute
    {
        public PermissionAccessAttribute(params AccessPermission[] accessPermissions)
        {
            this.AccessPermissions = accessPermissions ?? new AccessPermission[0];
            this.AccessTypes = new Type[0];
        }

        public PermissionAccessAttribute(params Type[] accessTypes)
        {
            this.AccessTypes = accessTypes ?? new Type[0];
            this.AccessPermissions = new AccessPermission[0];
        }

        public AccessPermission[] AccessPermissions { get; private set; }

        public Type[] AccessTypes { get; private set; }
    }
}
