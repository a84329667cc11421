/*
 * Gives an entity a readable and writable integer Id.
 */
namespace Grassland.Foundation
{
    public interface IId
    {
        int Id { get; set; }
    }
}
