/*
 * Builds a DXL manifest for an output directory by copying it into a scratch Build folder and
 * checking each file against a DirectoryMap snapshot of what is already published. A file whose
 * relative path and MD5 hash match an entry under the snapshot's Packages branch is recorded under
 * that package and version and removed from Build. Other files, apart from those ending in .iss,
 * are recorded as loose files, and those whose hash equals the matching entry under the Deploy
 * branch are also removed. What stays in Build afterwards is the set of new or changed loose
 * files, alongside the returned manifest. Snapshot file paths are read by position: the third
 * segment is the package name, the fourth the version, the rest the path inside the package.
 */
using GrasslandUpdate.Business.DXLDomain;
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Diagnostics;
using System.IO;

namespace GrasslandUpdate.Business
{
    /// <summary>
    /// Uses a relative Build folder in the current working directory as scratch space, and every
    /// Generate call replaces its contents.
    /// </summary>
    public class DXLGenerator
    {
        /// <summary>
        /// Relative to the process working directory; anything already in this folder is deleted
        /// when Generate starts.
        /// </summary>
        public const string BuildPath = "Build";

        public string BasePath = Path.Combine(new string[] { "Packages" });
        public string BaseDeployPath = Path.Combine(new string[] { "Deploy" });

        #region Methods

        /// <summary>
        /// path is the directory to package, and currentMap is the snapshot root, which needs
        /// Packages and Deploy directories because both are navigated and cast without a fallback.
        /// The result lists packages and loose files, and the Build folder is left holding only the
        /// files the snapshot does not already cover.
        /// </summary>
        public DXL Generate(string path, DirectoryMap currentMap)
        {
            DXL dxl = new DXL();
            dxl.GenerateOn = DateTime.Now;

            // Copiar para build
            if (Directory.Exists(BuildPath))
            {
                // DirectoryCopy does not overwrite existing files, so leftovers from an earlier
                // run are cleared first.
                Directory.Delete(BuildPath, true);
            }

            Directory.CreateDirectory(BuildPath);
            DirectoryCopy(path, BuildPath, true);

            // Obter versão do Framework
            var grasslandDirFile = Directory.GetFiles(path).SingleOrDefault(x => Path.GetFileName(x) == "Grassland.Services.dll");
            // Only the top level of path is searched for this assembly; without it, no framework
            // package is added up front and its files are matched one by one below.
            if (grasslandDirFile != null)
            {
                var version = FileVersionInfo.GetVersionInfo(grasslandDirFile).FileVersion;
                if (navigatePath(currentMap, new string[3] { "Packages", "Grassland", version }) != null)
                {
                    var packagePath = Path.Combine(BasePath, "Grassland", version);
                    var files = (navigatePath(currentMap, new string[3] { "Packages", "Grassland", version }) as DirectoryMap).Files;
                    // Only files directly inside that version directory are deleted, by bare name,
                    // from the top of Build; File.Delete ignores names that are absent. The
                    // package entry is added here with no files listed.
                    files.ForEach(x => 
                    {
                        var pathFile = Path.Combine(BuildPath, x.Name);
                        File.Delete(pathFile); 
                    });
                    dxl.Packages.Add(new DXLPackage() { Name = "Grassland", Version = version });
                }
            }

            // Pacotes
            var allMappedFiles = getAllMappedFiles(navigatePath(currentMap, new string[1] { "Packages" }) as DirectoryMap);

            // Todos os arquivos do diretório
            var allFiles = GetAllFiles(BuildPath);
            // Files ending in .iss take no part in matching; those at the top of Build are deleted
            // before returning.
            allFiles.RemoveAll(x => x.EndsWith(".iss"));

            foreach (var outputFile in allFiles)
            {
                if (!File.Exists(outputFile))
                    continue;

                // Candidates are first found by bare file name across every package and version.
                // Sorting by path in descending order means that, within one package, the version
                // whose path sorts highest as a string is tried first, for example ...\Foo\2.0\...
                // before ...\Foo\1.0\....
                var foundedPackages = allMappedFiles.Where(x => Path.GetFileName(x.Path) == Path.GetFileName(outputFile))
                    .OrderByDescending(x => x.Path).ToList();

                if (!foundedPackages.Any())
                {
                    // A file name that appears in no package is handled as a loose deployment
                    // file.
                    AddFileToDXL(dxl, outputFile, navigatePath(currentMap, new string[1] { "Deploy" }) as DirectoryMap);
                    continue;
                }

                // if all hashes is the same then the packages is the same
                if (foundedPackages.Count > 1)
                {
                    if (foundedPackages.Select(x => x.Hash).Distinct().Count() == 1)
                    {
                        var ps = foundedPackages.ToList()
                            .Select(x =>
                            {
                                var packs = x.Path.Split(Path.DirectorySeparatorChar);
                                var packageName = packs[2];
                                var versionName = packs[3];
                                var filePath = String.Join(Path.DirectorySeparatorChar.ToString(), packs.Skip(4));
                                var fileVersion = x.Version;

                                dxl.Packages.SingleOrDefault(pack => pack.Name == packageName && pack.Version == versionName);

                                return filePath;
                            }).ToList();

                        var count = ps.Distinct().Count();
                    }
                }

                // Strips the Build prefix and its separator, so Build\lib\a.dll becomes lib\a.dll
                // and can be compared with the package-relative part of each snapshot path.
                var buildRelativePath = outputFile.Remove(0, BuildPath.Length + 1);
                // Keeps only candidates whose path after the package and version segments equals
                // that relative path exactly, so a file with the same name in another folder does
                // not match.
                foundedPackages = foundedPackages.Where(x => String.Join(Path.DirectorySeparatorChar.ToString(), x.Path.Split(Path.DirectorySeparatorChar).Skip(4)) == buildRelativePath).ToList();

                // Hashes are compared as strings, so the stored FileMap hashes must use the same
                // lowercase hex form that MD5Computation produces.
                var outputHash = MD5Computation.ComputeFileHash(outputFile);
                var foundedPackage = false;

                // The first candidate with a matching hash wins. A file is therefore credited to
                // only one package version, even when identical copies exist in several.
                foreach (var found in foundedPackages)
                {
                    if (outputHash == found.Hash)
                    {
                        // For example, a snapshot path with the segments A, B, Foo, 1.0, lib,
                        // a.dll gives package Foo, version 1.0 and file path lib\a.dll.
                        var paths = found.Path.Split(Path.DirectorySeparatorChar).ToList();
                        var packageName = paths[2];
                        var versionName = paths[3];
                        var filePath = String.Join(Path.DirectorySeparatorChar.ToString(), paths.Skip(4));

                        if (outputFile.Contains(filePath))
                        {
                            var fileVersion = found.Version;

                            // Reuses the entry if an earlier file, or the framework step above,
                            // already created one for this name and version.
                            var pack = dxl.Packages.SingleOrDefault(x => x.Name == packageName && x.Version == versionName);
                            if (pack == null)
                            {
                                pack = new DXLPackage() { Name = packageName, Version = versionName };
                                dxl.Packages.Add(pack);
                            }

                            // The hash and version come from the snapshot entry, not from the
                            // built file; the hashes are already known to be equal here.
                            pack.Files.Add(new DXLFile()
                            {
                                Name = filePath,
                                Hash = found.Hash,
                                Version = fileVersion
                            });
                            // The package already supplies this file, so the copy in Build is
                            // removed, and any folders it leaves empty are pruned up to Build.
                            File.Delete(Path.Combine(BuildPath, filePath));
                            var dirName = Path.GetDirectoryName(Path.Combine(BuildPath, filePath));
                            DeleteWithEmptyParentDirectory(dirName);

                            foundedPackage = true;
                            break;
                        }
                    }
                }

                if (!foundedPackage)
                {
                    // No candidate matched on both path and hash, so the file is new or changed
                    // and is checked as a loose file against the Deploy branch.
                    AddFileToDXL(dxl, outputFile, navigatePath(currentMap, new string[1] { "Deploy" }) as DirectoryMap);
                    continue;
                }
            }

            foreach (var package in dxl.Packages)
            {
                var directory = navigatePath(currentMap, new string[3] { "Packages", package.Name, package.Version });
                var files = getAllMappedFiles(directory as DirectoryMap);

                if (package.Files.Count == files.Count())
                {
                    files.All(x =>
                    {
                        var paths = x.Path.Split(Path.DirectorySeparatorChar).ToList();
                        var packageName = paths[2];
                        var versionName = paths[3];
                        var fileName = String.Join(Path.DirectorySeparatorChar.ToString(), paths.Skip(4));

                        var fileVersion = x.Version;
                        var hash = x.Hash;

                        var registeredFile = package.Files.Any(file => file.Name == fileName && file.Version == fileVersion && file.Hash == hash);

                        return registeredFile;
                    });

                    files = files.Where(x =>
                    {
                        var paths = x.Path.Split(Path.DirectorySeparatorChar).ToList();
                        var packageName = paths[2];
                        var versionName = paths[3];
                        var fileName = String.Join(Path.DirectorySeparatorChar.ToString(), paths.Skip(4));

                        var fileVersion = x.Version;
                        var hash = x.Hash;

                        var notRegisteredFile = !package.Files.Any(file => file.Name == fileName && file.Version == fileVersion && file.Hash == hash);

                        return notRegisteredFile;
                    }).ToList();
                }
            }

            // Only .iss files directly in Build are removed; those in subfolders stay.
            System.IO.Directory.GetFiles(BuildPath, "*.iss").ToList().ForEach(x => File.Delete(x));

            return dxl;
        }

        /// <summary>
        /// Walks the map one segment at a time by directory name and returns the directory reached
        /// when every segment names a subdirectory. At the first segment that is not a
        /// subdirectory, it returns the file of that name in the current directory, or null, and
        /// ignores any remaining segments. For example, Deploy with lib, a.dll yields the FileMap
        /// a.dll under Deploy\lib. Duplicate names within one directory make SingleOrDefault throw.
        /// </summary>
        private DXLStructureMap navigatePath(DirectoryMap directory, params string[] paths)
        {
            DXLStructureMap data = directory;
            foreach (var path in paths)
            {
                var directoryData = (data as DirectoryMap).Directories.SingleOrDefault(x => x.Name == path);
                if (directoryData != null)
                {
                    data = directoryData;
                }
                else
                {
                    var fileData = (data as DirectoryMap).Files.SingleOrDefault(x => x.Name == path);
                    return fileData;
                }
            }

            return data;
        }

        /// <summary>
        /// Records a loose file in the manifest under its path minus the first segment, so
        /// Build\lib\a.dll is stored as lib\a.dll, together with its file version and MD5 hash.
        /// </summary>
        private void AddFileToDXL(DXL dxl, string path, DirectoryMap directory)
        {
            var paths = path.Split(Path.DirectorySeparatorChar).ToList();
            var filePath = String.Join(Path.DirectorySeparatorChar.ToString(), paths.Skip(1));
            // For a file with no version resource, FileVersion is null, so the entry carries no
            // version.
            var fileVersion = FileVersionInfo.GetVersionInfo(path).FileVersion;
            var hash = MD5Computation.ComputeFileHash(path);

            dxl.Files.Add(new DXLFile()
            {
                Name = filePath,
                Hash = hash,
                Version = fileVersion
            });

            // The same segments are looked up in the snapshot. If it already holds this file with
            // the same hash, the Build copy is deleted, but the manifest entry stays.
            var fileNav = navigatePath(directory, paths.Skip(1).ToArray()) as FileMap;
            if (fileNav != null && fileNav.Hash == hash)
            {
                File.Delete(path);
                var dirName = Path.GetDirectoryName(Path.Combine(BuildPath, filePath));
                DeleteWithEmptyParentDirectory(dirName);
            }
        }

        /// <summary>
        /// Deletes the directory if it holds no files and no subdirectories, then repeats for its
        /// parent, stopping at Build itself or at a null or empty path. For example, once
        /// Build\lib\x\a.dll is gone, it removes Build\lib\x, then Build\lib if that is now empty
        /// too.
        /// </summary>
        private void DeleteWithEmptyParentDirectory(string currentDirectory)
        {
            if (String.IsNullOrEmpty(currentDirectory) || currentDirectory == BuildPath)
                return;

            var subDirectories = Directory.GetDirectories(currentDirectory);
            var files = Directory.GetFiles(currentDirectory);

            if (subDirectories.Count() == 0 && files.Count() == 0)
            {
                Directory.Delete(currentDirectory);

                if (!String.IsNullOrEmpty(Path.GetDirectoryName(currentDirectory)))
                {
                    if (Path.GetDirectoryName(currentDirectory) != BuildPath)
                        DeleteWithEmptyParentDirectory(Path.GetDirectoryName(currentDirectory));
                }
            }
        }

        /// <summary>
        /// Lists every file below directory, depth first, with a folder's own files before those of
        /// its subfolders. The returned paths begin with the directory argument, which is why Build
        /// is their first segment later on.
        /// </summary>
        private List<string> GetAllFiles(string directory)
        {
            var files = Directory.GetFiles(directory).ToList();
            var dirs = Directory.GetDirectories(directory);

            dirs.ToList().ForEach(x =>
            {
                files.AddRange(GetAllFiles(x));
            });

            return files;
        }

        /// <summary>
        /// Flattens a map subtree into its FileMap entries: a directory's own files first, then
        /// those of each subdirectory in turn, recursively.
        /// </summary>
        private List<FileMap> getAllMappedFiles(DirectoryMap directoryMap)
        {
            var files = directoryMap.Files.ToList();
            files.AddRange(directoryMap.Directories.SelectMany(x => getAllMappedFiles(x)));

            return files;
        }

        /// <summary>
        /// Copies sourceDirName into destDirName and creates the destination when it is missing.
        /// Because copies are made with overwrite set to false, an existing target file makes
        /// CopyTo throw.
        /// </summary>
        private static void DirectoryCopy(string sourceDirName, string destDirName,
            bool copySubDirs)
        {
            // Get the subdirectories for the specified Directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs = dir.GetDirectories();

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }

            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                file.CopyTo(temppath, false);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                }
            }
        }

        #endregion
    }
}
