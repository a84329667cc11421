/*
 * Holds a dynamic Extension object and a string Expansion, with a Serialize operation.
 */
namespace Grassland.Foundation
{
    public interface IDynamic
    {
        dynamic Extension { get; set; }
        string Expansion { get; set; }
        void Serialize();
    }
}
