using System;
using System.IO;
using Microsoft.Win32;
using Minonex.Remoting.FileManager;
using Minonex.Services.FileManager;
using Xunit;

namespace Tests.HostingUI2
{
    // 069: the file manager service FMWeb (086) runs in process: a session opens a site's folder tree
    // (its root), and every file operation stays inside it. Paths are built as FMWeb builds them
    // (root + "\" + folder + name), so the tests run under MONO_IOMAP=all like the site.
    public class FileManagerServiceTests
    {
        private static string NewRoot()
        {
            string root = Path.Combine(Path.GetTempPath(), "hostui2-fst-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            return root;
        }

        [Fact]
        public void SiteAdminCreatesEditsAndDeletesFilesInTheSiteFolder()
        {
            string root = NewRoot();
            FileManagerRemoteService fm = new FileManagerRemoteService();
            string sid = "cp-" + Guid.NewGuid().ToString("N");
            Assert.True(fm.CreateSID(sid, "", root, 0, 0));
            FMSessionStruct session = fm.getSession(sid);

            string folder = session.FileSystemRoot + "docs";
            Assert.Equal(0, fm.CreateFolder(folder, sid));
            Assert.Equal(1, fm.CreateFolder(folder, sid));
            Assert.True(Directory.Exists(Path.Combine(root, "docs")));

            string file = folder + "\\readme.txt";
            fm.WriteTextToFile(file, "hello", sid, "NEW");
            Assert.Throws<IOException>(() => fm.WriteTextToFile(file, "again", sid, "NEW"));
            fm.WriteTextToFile(file, "hello world", sid, "EDIT");
            Assert.Equal("hello world", File.ReadAllText(Path.Combine(root, "docs", "readme.txt")));

            // A folder with entries goes only when asked to recurse.
            Assert.Throws<NonEmptyFolderException>(() => fm.DeleteFileFolder(folder, false, sid));
            fm.DeleteFileFolder(folder, true, sid);
            Assert.False(Directory.Exists(Path.Combine(root, "docs")));
        }

        [Fact]
        public void OperationsOutsideTheSiteFolderAreRefused()
        {
            string root = NewRoot();
            FileManagerRemoteService fm = new FileManagerRemoteService();
            string sid = "cp-" + Guid.NewGuid().ToString("N");
            fm.CreateSID(sid, "", root, 0, 0);

            Assert.Equal(1, fm.IsWithinFileSystem(fm.getSession(sid).FileSystemRoot, sid));
            Assert.Equal(0, fm.IsWithinFileSystem(fm.getSession(sid).FileSystemRoot + "www", sid));
            Assert.Equal(-1, fm.IsWithinFileSystem(Path.GetTempPath(), sid));
            Assert.Throws<OutOfFileSystemException>(() => fm.CreateFolder(root + "-other", sid));
            // An unknown session has no folder at all.
            Assert.Equal(-1, fm.IsWithinFileSystem(root + "\\x", "nosuchsession"));
            Assert.Throws<Exception>(() => fm.getSession("nosuchsession"));
        }
    }
}
