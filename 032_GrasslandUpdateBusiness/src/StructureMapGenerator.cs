/*
 * Builds a tree of nodes for a Packages folder and a deploys folder under basePath, recording for
 * each file its name, MD5 hash, file version and a path relative to parentPath. Generate hangs
 * both subtrees under a root node, creating a "Server" root if none is passed in. The mapping
 * method recurses through the subdirectories, and each node's Path is built from its parent's
 * Path.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;

namespace GrasslandUpdate.Business
{
    /// <summary>
    /// 文件与目录的映射
    /// </summary>
    public class StructureMapGenerator
    {
        /// <summary>
        /// 生成 Packages 与 deploys 目录的映射
        /// </summary>
        public DirectoryMap Generate(string basePath, string parentPath, string deploy = null, DirectoryMap directoryMap = null)
        {
            if (directoryMap == null)
            {
                directoryMap = new DirectoryMap
                {
                    Name = "Server",
                    Path = "Server"
                };
            }
            var pack = mapping(Path.Combine(basePath, "Packages"), parentPath);
            directoryMap.Directories.Add(pack);

            // With no deploy name the whole deploys folder is mapped.
            var deployPack = mapping(Path.Combine(basePath, "deploys", deploy ?? string.Empty), parentPath);
            // Only the display name changes; with deploy null, Path.Combine gives
            // "basePath\deploys", so the node's Path still ends in "deploys".
            deployPack.Name = "Deploy";
            directoryMap.Directories.Add(deployPack);
            return directoryMap;
        }
        private DirectoryMap mapping(string directory, string parentPath, DirectoryMap directoryMap = null)
        {
            if (directoryMap == null)
            {
                directoryMap = new DirectoryMap();
                directoryMap.Name = Path.GetFileName(directory);
                directoryMap.Path = Path.Combine(parentPath, directoryMap.Name);
            }
            // A missing folder still yields a node with Name and Path set, but its file and
            // subfolder lists are not filled here.
            if (Directory.Exists(directory))
            {
                // File paths extend the node's relative path; with parentPath "Server", a.dll in
                // Packages becomes "Server\Packages\a.dll".
                directoryMap.Files = Directory.GetFiles(directory).Select(x => new FileMap
                {
                    Name = Path.GetFileName(x),
                    Hash = MD5Computation.ComputeFileHash(x),
                    Path = Path.Combine(directoryMap.Path, Path.GetFileName(x)),
                    Version = FileVersionInfo.GetVersionInfo(x).FileVersion
                }).ToList();

                directoryMap.Directories = Directory.GetDirectories(directory).Select(x =>
                {
                    // The child gets this node's Path as its parentPath and no existing node, so a
                    // fresh node is made for each subfolder.
                    return mapping(x, directoryMap.Path);
                }).ToList();
            }
            return directoryMap;
        }

    }
}
