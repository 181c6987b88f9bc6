/*
 * Builds a real temporary folder with one subfolder and one file, then checks that the remoting
 * file-manager wrappers report names, extension and parent folder. It also checks how three-letter
 * ACE right codes map to rights flags.
 */
using System.IO;
using Minonex.Remoting.FileManager;
using Xunit;

namespace Tests.Minonex
{
    public class RemotingFileManagerTests
    {
        [Fact]
        public void ListsTheFoldersAndFilesOfAFolder()
        {
            string dir = Program.TempDir();
            Directory.CreateDirectory(Path.Combine(dir, "images"));
            File.WriteAllText(Path.Combine(dir, "index.html"), "<html/>");

            FMDirectoryInfo folder = new FMDirectoryInfo(dir);
            FMFileInfo[] files = folder.GetFiles();
            FMDirectoryInfo[] folders = folder.GetDirectories();

            // Extension keeps its leading dot, and DirectoryName is the folder path exactly as it
            // was passed in.
            Assert.Equal("index.html", files[0].Name);
            Assert.Equal(".html", files[0].Extension);
            Assert.Equal(dir, files[0].DirectoryName);
            Assert.Equal("images", folders[0].Name);
        }

        [Fact]
        public void AclCodesGrantOnlyTheRightsTheyName()
        {
            FMACEStruct rx = new FMACEStruct("IUSR", "Web user", "rx");
            Assert.True(rx.Read && rx.Execute);
            Assert.False(rx.Write || rx.FullControl);

            // The same letters in another order and case, "WR", grant neither read nor write.
            FMACEStruct reordered = new FMACEStruct("IUSR", "Web user", "WR");
            Assert.False(reordered.Read || reordered.Write);
        }
    }
}
