/*
 * Holds a DXL package's name, version and files; the constructor starts Files as an empty list, so
 * files can be added at once.
 */
using System.Collections.Generic;

namespace GrasslandUpdate.Business.DXLDomain
{
    public class DXLPackage
    {
        public DXLPackage()
        {
            Files = new List<DXLFile>();
        }

        public string Name { get; set; }
        public string Version { get; set; }
        public List<DXLFile> Files { get; set; }
    }
}
