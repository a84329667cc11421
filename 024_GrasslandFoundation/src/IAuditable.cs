/*
 * Marks a type that exposes its audit record through Audit.
 */
namespace Grassland.Foundation
{
    public interface IAuditable
    {
        IAudit Audit { get; }
    }
}
