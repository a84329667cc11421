/*
 * Exposes a dynamic Extension together with an IDynamic object.
 */
namespace Grassland.Foundation
{
    public interface IExtensible
    {
        dynamic Extension { get; }
        IDynamic Dynamic { get; }
    }
}
