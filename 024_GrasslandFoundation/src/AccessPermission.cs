/*
 * Flags enum of access rights combined bitwise; None and Deny both equal zero.
 */
namespace Grassland.Foundation
{
    using System;

    [Flags]
    public enum AccessPermission
    {
        None = 0,
        Deny = 0,
        View = 1,
        List = 2,
        Create = 4,
        Update = 8,
        Delete = 16,
        ViewOwn = 32,
        Search = 64
    }
}
