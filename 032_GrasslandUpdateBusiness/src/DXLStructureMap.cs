/*
 * Defines a named tree that describes a published file layout: directories hold child directories
 * and files, and each file carries its MD5 hash, version and path. DXLGenerator reads that path by
 * position, taking the third and fourth segments as package name and version.
 */
using System;
using System.Collections.Generic;

namespace GrasslandUpdate.Business
{
    public class DXLStructureMap
    {
        public string Name { get; set; }
    }

    public class DirectoryMap : DXLStructureMap
    {
        public DirectoryMap()
        {
            Directories = new List<DirectoryMap>();
            Files = new List<FileMap>();

        }
        public List<FileMap> Files { get; set; }

        public List<DirectoryMap> Directories { get; set; }

        public string Path { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class FileMap : DXLStructureMap
    {
        public string Hash { get; set; }

        public string Path { get; set; }

        public string Version { get; set; }

        public override string ToString()
        {
            return string.Format("{0}:{1}", Name, Hash);
        }
    }
}
