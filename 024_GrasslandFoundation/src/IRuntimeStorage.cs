/*
 * Stores, reads and removes typed configuration values by name.
 */
namespace Grassland.Foundation
{
    public interface IRuntimeStorage
    {
        T GetConfiguration<T>(string propertyName);
        void Configure<T>(string configurationName, T value);
        void Remove(string configurationName);
    }
}
