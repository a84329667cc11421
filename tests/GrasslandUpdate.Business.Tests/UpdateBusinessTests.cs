/*
 * Tests the update builder: mapping a server folder, building a DXL from an output folder against
 * that map, merging a deployment into a parent DXL, compressing an update into a zip, hashing
 * files and parsing versions. Every test works in its own temp folder made by NewDir.
 * DXLGenerator's Build folder is resolved under the current directory, so the first test switches
 * the current directory to its temp root and restores it in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using GrasslandUpdate.Business;
using GrasslandUpdate.Business.DXLDomain;
using Ionic.Zip;
using Xunit;

namespace GrasslandUpdate.Business.Tests
{
    public class UpdateBusinessTests
    {
        private static string NewDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "gub-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        private static string Write(string dir, string name, string text)
        {
            // Creates the folder first, so callers can name nested paths that do not exist yet.
            Directory.CreateDirectory(dir);
            var file = Path.Combine(dir, name);
            File.WriteAllText(file, text);
            return file;
        }

        [Fact]
        public void Generate_claims_package_files_lists_loose_files_and_keeps_only_new_content_in_Build()
        {
            var root = NewDir();
            var server = Path.Combine(root, "server");
            // A Packages/<name>/<version> folder defines a package; files under deploys/d1 belong
            // to that deployment.
            Write(Path.Combine(server, "Packages", "Lib", "1.0"), "lib.txt", "library");
            Write(Path.Combine(server, "deploys", "d1"), "app.txt", "deployed");
            var output = Path.Combine(root, "output");
            // The output holds a copy of the package file, a copy of the deployed file, and one
            // file the server has never seen.
            Write(output, "lib.txt", "library");
            Write(output, "app.txt", "deployed");
            Write(output, "new.txt", "brand new");

            var map = new StructureMapGenerator().Generate(server, "Server", "d1");

            var previous = Environment.CurrentDirectory;
            Environment.CurrentDirectory = root;
            try
            {
                // lib.txt is claimed by the Lib package; app.txt and new.txt stay loose with
                // hashes, and only new.txt, whose content the server lacks, is copied into Build.
                var dxl = new DXLGenerator().Generate(output, map);

                var package = Assert.Single(dxl.Packages);
                Assert.Equal("Lib", package.Name);
                Assert.Equal("1.0", package.Version);
                Assert.Equal("lib.txt", Assert.Single(package.Files).Name);
                Assert.Equal(new[] { "app.txt", "new.txt" }, dxl.Files.Select(x => x.Name).OrderBy(x => x));
                Assert.Equal(MD5Computation.ComputeFileHash(Path.Combine(output, "new.txt")), dxl.Files.Single(x => x.Name == "new.txt").Hash);
                Assert.Equal(new[] { "new.txt" }, Directory.GetFiles(Path.Combine(root, DXLGenerator.BuildPath)).Select(Path.GetFileName));
            }
            finally
            {
                Environment.CurrentDirectory = previous;
            }
        }

        [Fact]
        public void Merge_updates_known_files_adds_new_ones_and_zip_ships_the_update()
        {
            var root = NewDir();
            var deploy = Path.Combine(root, "deploy");
            Write(deploy, "a.txt", "changed");
            Write(deploy, "b.txt", "added");
            Write(deploy, "deliver.dxl", "<old/>");
            Write(Path.Combine(root, "Packages", "Lib", "1.0"), "lib.txt", "library");
            var parent = new DXL();
            // The parent knows only a.txt, with a hash that no longer matches its content.
            parent.Files.Add(new DXLFile { Name = "a.txt", Hash = "old" });

            // Merge is expected to keep a.txt with its recomputed hash, add b.txt, and record the
            // deployment code; deliver.dxl in the folder is not listed as a file.
            var merged = new DXLMerger().Merge(parent, "CODE1", deploy);

            Assert.Equal("CODE1", merged.DeploymentCode);
            Assert.Equal(new[] { "a.txt", "b.txt" }, merged.Files.Select(x => x.Name));
            Assert.Equal(MD5Computation.ComputeFileHash(Path.Combine(deploy, "a.txt")), merged.Files[0].Hash);

            var update = new DXLUpdate();
            update.Packages.Add(new DXLPackage { Name = "Lib", Version = "1.0" });
            update.Files.AddRange(merged.Files);
            // gone.txt names no file in the deploy folder and is expected to be left out of the
            // zip.
            update.Files.Add(new DXLFile { Name = "gone.txt", Hash = "x" });
            var zipName = Path.Combine(root, "update.zip");

            // The zip is expected to hold the deployment files and the Lib package file under
            // Content, and the merged DXL as deliver.dxl at the root instead of the old one in the
            // folder.
            new DXLUpdateManager().ProcessAndCompressUpdate(root, zipName, new[] { deploy }, update, merged);

            using (var zip = ZipFile.Read(zipName))
            {
                Assert.Equal(new[] { "Content/a.txt", "Content/b.txt", "Content/lib.txt", "deliver.dxl" },
                    zip.Entries.Where(x => !x.IsDirectory).Select(x => x.FileName).OrderBy(x => x, StringComparer.Ordinal));
                using (var stream = new MemoryStream())
                {
                    zip["deliver.dxl"].Extract(stream);
                    stream.Position = 0;
                    // The shipped DXL deserializes to the merged one, with its code and both
                    // files.
                    var shipped = (DXL)new XmlSerializer(typeof(DXL)).Deserialize(stream);
                    Assert.Equal("CODE1", shipped.DeploymentCode);
                    Assert.Equal(2, shipped.Files.Count);
                }
            }
        }

        [Fact]
        public void ComputeFileHash_gives_lowercase_md5_and_throws_for_a_missing_file()
        {
            var dir = NewDir();
            var file = Write(dir, "abc.txt", "abc");

            // The expected value is the lowercase hex MD5 digest of the file's three bytes.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Computation.ComputeFileHash(file));
            Assert.Throws<FileNotFoundException>(() => MD5Computation.ComputeFileHash(Path.Combine(dir, "missing.txt")));
        }

        [Fact]
        public void SoftwareVersion_parses_four_parts_and_compares_all_of_them()
        {
            var version = SoftwareVersion.Parse("1.2.3.4");

            // ToString gives back all four parts, and equality compares all four, so a change in
            // the last part alone makes two versions differ.
            Assert.Equal("1.2.3.4", version.ToString());
            Assert.Equal(SoftwareVersion.Parse("1.2.3.4"), version);
            Assert.NotEqual(SoftwareVersion.Parse("1.2.3.5"), version);
            // A string with only three parts gives null instead of throwing.
            Assert.Null(SoftwareVersion.Parse("1.2.3"));
        }
    }
}
