/*
 * Loads the LogArchive class by reflection, creates it through its non-public constructor and sets
 * its private size, count and path fields, then calls one archive step at a time through
 * Program.Call. MoveFiles moves logs at or over the size limit into an archive folder and leaves
 * smaller ones in place. RemoveFiles deletes logs at or over the limit. DeleteArchivedFolders
 * keeps only the newest archive folders by creation time. Each test builds its own folder tree
 * under a fresh temporary directory.
 */
using System.IO;
using System.Reflection;
using Xunit;

namespace Tests.Minonex
{
    // The site list and the ISP's archive settings come from SQL Server (not here); the archive
    // steps the program takes for each site run on a log folder the test fills.
    // Writes the panel key's InstallPath, which the mail tests read: one at a time (PanelRegistry).
    [Collection("PanelRegistry")]
    public class LogArchiveTests
    {
        /// <summary>
        /// Writes InstallPath first so the program finds it when it loads; minSize goes to
        /// LogFileSize and keep goes to FileCount.
        /// </summary>
        static object Archiver(string installPath, long minSize, int keep)
        {
            Program.Appliance("InstallPath", installPath + "/");
            System.Type t = Assembly.Load("LogArchiveUtility").GetType("LogArchiveUtility.LogArchive", true);
            // The true argument allows the non-public constructor.
            object a = System.Activator.CreateInstance(t, true);
            Set(a, "ErrorLogPath", installPath + "/");
            Set(a, "LogFileSize", minSize);
            Set(a, "FileCount", keep);
            return a;
        }

        static void Set(object o, string field, object value)
        {
            o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);
        }

        static string Log(string dir, string name, int size)
        {
            Directory.CreateDirectory(dir);
            string f = dir + "\\" + name;
            // A file of size zero bytes, so its length on disk is exactly size when compared with
            // the limit.
            File.WriteAllBytes(f, new byte[size]);
            return f;
        }

        [Fact]
        public void MovesSiteLogsIntoTheArchiveFolder()
        {
            string root = Program.TempDir();
            // The program names the folders Windows-style: homedir + "\\LogFiles".
            string logs = Path.Combine(root, "site") + "\\LogFiles";
            string big = Log(logs + "\\W3SVC7", "ex0101.log", 20);
            string small = Log(logs + "\\W3SVC7", "ex0102.log", 5);
            string top = Log(logs, "top.log", 30);
            // With a limit of 10, the 20-byte and 30-byte logs are expected to move and the 5-byte
            // log to stay.
            object a = Archiver(root, 10, 0);

            string dest = root + "\\archive\\site\\run1";
            Program.Call("LogArchiveUtility", "LogArchiveUtility.LogArchive", "MoveFiles", a, logs, dest);

            Assert.False(File.Exists(big));
            Assert.True(File.Exists(small));
            Assert.False(File.Exists(top));
            string archive = Path.Combine(root, "archive", "site", "run1");
            Assert.True(File.Exists(Path.Combine(archive, "top.log")));
            // The moved subfolder log may sit under any folder of the archive, while top.log lands
            // directly in it.
            Assert.Single(Directory.GetFiles(archive, "ex0101.log", SearchOption.AllDirectories));
        }

        [Fact]
        public void DeletesSiteLogsAtOrOverTheSizeLimit()
        {
            string root = Program.TempDir();
            string logs = Path.Combine(root, "site") + "\\LogFiles";
            // Exactly at the 10-byte limit, so it is deleted, while the 9-byte file stays.
            string big = Log(logs + "\\W3SVC7", "ex0101.log", 10);
            string small = Log(logs, "ex0102.log", 9);

            Program.Call("LogArchiveUtility", "LogArchiveUtility.LogArchive", "RemoveFiles", Archiver(root, 10, 0), logs);

            Assert.False(File.Exists(big));
            Assert.True(File.Exists(small));
        }

        [Fact]
        public void KeepsOnlyTheNewestArchiveFolders()
        {
            string root = Program.TempDir();
            string site = Path.Combine(root, "archive", "site");
            for (int i = 0; i < 4; i++)
            {
                Directory.CreateDirectory(Path.Combine(site, "run" + i));
                // Creation times rise with i, so run0 is the oldest and run3 the newest.
                Directory.SetCreationTime(Path.Combine(site, "run" + i), new System.DateTime(2020, 1, 1 + i));
            }

            // FileCount 2 keeps the two newest folders, run2 and run3, and deletes the others.
            Program.Call("LogArchiveUtility", "LogArchiveUtility.LogArchive", "DeleteArchivedFolders", Archiver(root, 0, 2), site);

            string[] left = Directory.GetDirectories(site);
            // Sorted because GetDirectories returns folders in no fixed order.
            System.Array.Sort(left);
            Assert.Equal(new[] { Path.Combine(site, "run2"), Path.Combine(site, "run3") }, left);
        }
    }
}
