/*
 * Describes an update to be packaged: the package versions and loose files to ship, plus a flag
 * and a path. Current() builds the no-update value, with NoUpdate set and both lists empty.
 */
using System.Collections.Generic;
using GrasslandUpdate.Business.DXLDomain;

namespace GrasslandUpdate.Business
{
    public class DXLUpdate
    {
        public DXLUpdate()
        {
            Packages = new List<DXLPackage>();
            Files = new List<DXLFile>();
        }

        public bool NoUpdate { get; set; }
        public string Path { get; set; }

        public static DXLUpdate Current()
        {
            return new DXLUpdate()
            {
                NoUpdate = true
            };
        }

        // New version       
        public List<DXLPackage> Packages { get; set; }
        public List<DXLFile> Files { get; set; }
    }
}
