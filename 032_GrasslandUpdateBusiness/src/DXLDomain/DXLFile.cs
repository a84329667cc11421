/*
 * Describes one file of a DXL package by name, hash, version and path.
 */
namespace GrasslandUpdate.Business.DXLDomain
{
    public class DXLFile
    {
        public string Name { get; set; }
        public string Hash { get; set; }
        public string Version { get; set; }
        public string Path { get; set; }
    }
}
