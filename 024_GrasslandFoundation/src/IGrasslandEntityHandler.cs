/*
 * Change-tracking surface for one entity. It has a Mark method for each GrasslandEntityState
 * value, the current State, and string-keyed lists of objects added to or removed from
 * collections.
 */
namespace Grassland.Foundation
{
    using System.Collections.Generic;
    public interface IGrasslandEntityHandler
    {
        void MarkAsModified();
        void MarkAsDeleted();
        void MarkAsUnchanged();
        void MarkAsAdded();
        Dictionary<string, List<dynamic>> ObjectsAddedToCollections { get; }
        Dictionary<string, List<dynamic>> ObjectsRemovedFromCollections { get; }
        GrasslandEntityState State { get; }
    }
}
