/*
 * Gives access to the GrasslandEntityHandler used for change tracking.
 */
namespace Grassland.Foundation
{
    public interface IGrasslandChangeTracker
    {
        GrasslandEntityHandler EntityHandler { get; }
    }
}
