/*
 * Describes a link to another entity: its name, type names, an item identifier and the linked id.
 */
namespace Grassland.Foundation
{
    public interface IEntityLink
    {
        string Name { get; }
        string TypeName { get; }
        string ItemIdentifier { get; }
        int LinkedId { get; }
        string EntityType { get; }
    }
}
