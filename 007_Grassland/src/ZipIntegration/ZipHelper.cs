using Ionic.Zip;

namespace Grassland.ZipIntegration
{
    /// <summary>
    /// Backup archives (.gbp, training.zip) of the data folder.
    /// </summary>
    public static class ZipHelper
    {
        /// <summary>Archives the files, each at the root of the archive.</summary>
        public static void Zip(string zipFileName, params string[] files)
        {
            using (var zip = new ZipFile())
            {
                foreach (var file in files)
                {
                    zip.AddFile(file, string.Empty);
                }
                zip.Save(zipFileName);
            }
        }

        /// <summary>Archives the folder with its subfolders, the archive being written last.</summary>
        public static void ZipDirectory(string zipFileName, string directory)
        {
            using (var zip = new ZipFile())
            {
                zip.AddDirectory(directory);
                zip.Save(zipFileName);
            }
        }

        /// <summary>Extracts the archive into the folder, replacing the files it holds.</summary>
        public static void Unzip(string directory, string zipFileName)
        {
            using (var zip = ZipFile.Read(zipFileName))
            {
                zip.ExtractAll(directory, ExtractExistingFileAction.OverwriteSilently);
            }
        }
    }
}
