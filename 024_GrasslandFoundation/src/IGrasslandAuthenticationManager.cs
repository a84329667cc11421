/*
 * Exposes the name of the current user as a string.
 */
namespace Grassland.Foundation
{
    public interface IGrasslandAuthenticationManager
    {
        string CurrentUser { get; }
    }
}
