/*
 * Writes an update archive with DotNetZip, adding package files first, then loose files that match
 * in the deployment folders, then the serialized manifest as deliver.dxl. Every file goes under a
 * Content folder in the zip and keeps its relative directory. The archive is written to fileName.
 */
using GrasslandUpdate.Business.DXLDomain;
using Ionic.Zip;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Diagnostics;

namespace GrasslandUpdate.Business
{
    public class DXLUpdateManager
    {
        #region Constants
        public const string DeploymentBasePath = "Packages";
        #endregion

        #region Methods
        public void ProcessAndCompressUpdate(string root, string fileName, string[] deploymentPaths, DXLUpdate update, DXL currentDXL)
        {
            // Adicionar XML e Binário na pasta nova
            // Cirar arquivo XML
            using (ZipFile zip = new ZipFile(fileName))
            {
                var packages = update.Packages.ToList();
                packages.ForEach(x =>
                {
                    // A package listed with no files ships its whole version directory, read from
                    // root\Packages\name\version.
                    if (x.Files.Count == 0)
                    {
                        zip.AddDirectory(Path.Combine(root, DeploymentBasePath, x.Name, x.Version), "Content");
                    }
                    else
                    {
                        x.Files.ForEach(file =>
                        {
                            // A file named lib\a.dll becomes Content\lib\a.dll in the archive,
                            // with its source taken from the package's version directory.
                            zip.AddFile(Path.Combine(new string[5] { root, DeploymentBasePath, x.Name, x.Version, file.Name }), Path.Combine("Content", Path.GetDirectoryName(file.Name)));
                        });
                    }
                });

                var deploymentFilesPath = deploymentPaths.ToList();
                // Names are compared ignoring case, so lib\A.dll and lib\a.dll count as the same
                // entry.
                var addedFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                deploymentFilesPath.ForEach(deploymentPath =>
                {
                    update.Files.ToList().ForEach(x =>
                    {
                        // Each deployment path is checked in turn; a file present and matching in
                        // several is added only from the first one.
                        if (File.Exists(Path.Combine(deploymentPath, x.Name)))
                        {
                            var fileVersion = FileVersionInfo.GetVersionInfo(Path.Combine(deploymentPath, x.Name)).FileVersion;
                            var fileHash = MD5Computation.ComputeFileHash(Path.Combine(deploymentPath, x.Name));

                            // A deployed file is shipped only when both its MD5 hash and its file
                            // version equal the manifest entry. Files that fail this check in
                            // every path are left out without any error.
                            if (x.Hash == fileHash && x.Version == fileVersion && addedFiles.Add(x.Name))
                            {
                                zip.AddFile(Path.Combine(deploymentPath, x.Name), Path.Combine("Content", Path.GetDirectoryName(x.Name)));
                            }
                        }
                    });
                });

                var xs = new XmlSerializer(typeof(DXL));
                using (var memoryStream = new MemoryStream())
                {
                    // The manifest written is currentDXL, not the update object, and the stream is
                    // rewound so the entry is read from its start.
                    xs.Serialize(memoryStream, currentDXL);
                    memoryStream.Position = 0;
                    zip.AddEntry("deliver.dxl", memoryStream);

                    // Save runs while the MemoryStream is still open, because the entry reads from
                    // that stream when the archive is written.
                    zip.Save();
                }

                zip.Save();
            }
        }
        #endregion
    }
}
