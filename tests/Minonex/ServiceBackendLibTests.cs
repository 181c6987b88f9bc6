/*
 * Exercises two helpers the service back ends use around site export. One is a recursive copy of a
 * site folder that skips listed paths. The other is a round trip of an ArrayList of Hashtables
 * through a file, as used for lists such as virtual directories.
 */
using System.Collections;
using System.IO;
using MinonexBackendLib;
using Xunit;

namespace Tests.Minonex
{
    // The server-side work the back ends share when they export and import a site.
    public class ServiceBackendLibTests
    {
        [Fact]
        public void CopiesASiteTreeLeavingOutTheExcludedPaths()
        {
            string site = Program.TempDir();
            Directory.CreateDirectory(Path.Combine(site, "wwwroot", "images"));
            Directory.CreateDirectory(Path.Combine(site, "vdirs"));
            File.WriteAllText(Path.Combine(site, "wwwroot", "index.htm"), "home");
            File.WriteAllText(Path.Combine(site, "wwwroot", "images", "a.gif"), "gif");
            File.WriteAllText(Path.Combine(site, "vdirs", "big.iso"), "iso");
            string copy = Path.Combine(Program.TempDir(), "fsdata");

            // Excluded paths are given as full source paths, and the target fsdata folder is not
            // created beforehand, so the copy must create it and every nested folder.
            new MinonexServiceBackend().RecursiveDirectoryCopy(site, copy, new[] { Path.Combine(site, "vdirs") });

            Assert.Equal("gif", File.ReadAllText(Path.Combine(copy, "wwwroot", "images", "a.gif")));
            // An excluded folder is not created even as an empty folder in the copy.
            Assert.False(Directory.Exists(Path.Combine(copy, "vdirs")));
        }

        [Fact]
        public void KeepsExportListsInAFileAndReadsThemBack()
        {
            string file = Path.Combine(Program.TempDir(), "vdirs.dat");
            ArrayList list = new ArrayList();
            Hashtable vdir = new Hashtable();
            vdir["Name"] = "shop";
            vdir["Path"] = @"D:\sites\shop";
            list.Add(vdir);

            MinonexServiceBackend backend = new MinonexServiceBackend();
            // DeserializeFromFile returns a plain object, so the caller casts back to the
            // ArrayList and Hashtable types it wrote.
            backend.SerializeToFile(file, list);
            ArrayList read = (ArrayList)backend.DeserializeFromFile(file);

            Assert.Equal(@"D:\sites\shop", ((Hashtable)read[0])["Path"]);
        }
    }
}
