using System;
using System.Collections.Generic;

namespace GrasslandUpdate.Business.DXLDomain
{
    /// <summary>
    /// The deliverable manifest (deliver.dxl): packages and loose files of one deployment,
    /// serialized with XmlSerializer.
    /// </summary>
    public class DXL
    {
        public DXL()
        {
            Packages = new List<DXLPackage>();
            Files = new List<DXLFile>();
        }

        public DateTime GenerateOn { get; set; }
        public string DeploymentCode { get; set; }
        public string ServerAddress { get; set; }
        public string Version { get; set; }
        public string Client { get; set; }
        public string ProductCode { get; set; }

        public List<DXLPackage> Packages { get; set; }
        public List<DXLFile> Files { get; set; }
    }
}
