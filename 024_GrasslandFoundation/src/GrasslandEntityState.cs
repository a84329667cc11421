/*
 * Flags enum of change-tracking states, each a separate bit starting at one.
 */
namespace Grassland.Foundation
{
    using System;

    [Flags]
    public enum GrasslandEntityState
    {
        Unchanged = 1,
        Added = 2,
        Modified = 4,
        Deleted = 8
    }
}
