/*
 * Updates an existing DXL manifest in place with the files found at the top level of a directory,
 * and stamps it with a deployment code. Every file except deliver.dxl is matched by bare file
 * name: an existing entry has its hash and version overwritten, and otherwise a new entry is
 * appended. Subdirectories are not scanned.
 */
using GrasslandUpdate.Business.DXLDomain;
using System;
using System.Linq;
using System.Diagnostics;
using System.IO;
using Ionic.Zip;
using System.Xml.Serialization;

namespace GrasslandUpdate.Business
{
    public class DXLMerger
    {
        #region Methods

        /// <summary>
        /// Returns the same parentDXL instance it was given, now modified.
        /// </summary>
        public DXL Merge(DXL parentDXL, string deploymentCode, string currentDirectoryName)
        {
            var files = Directory.GetFiles(currentDirectoryName);

            files.ToList().ForEach(file =>
            {
                if (Path.GetFileName(file) == "deliver.dxl")
                    return;

                string hash = MD5Computation.ComputeFileHash(file);
                var dxlFile = new DXLFile() { Name = Path.GetFileName(file) };

                if (parentDXL.Files.Any(x => x.Name == Path.GetFileName(file)))
                {
                    dxlFile = parentDXL.Files.SingleOrDefault(x => x.Name == Path.GetFileName(file));
                }
                else
                {
                    parentDXL.Files.Add(dxlFile);
                }

                dxlFile.Hash = hash;
                dxlFile.Version = FileVersionInfo.GetVersionInfo(file).FileVersion;
            });

            parentDXL.DeploymentCode = deploymentCode;

            return parentDXL;
        }

        #endregion
    }
}
