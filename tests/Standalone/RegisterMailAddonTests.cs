/*
 * Runs RegisterMailAddon against a temp install tree and the registry, then checks the mailaddon
 * values, the server XML made from the mail.xml template, and the log. A second run checks that
 * values are replaced and the optional seventh argument is written. A call with too few arguments
 * must return 1.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Tests.Standalone
{
    public class RegisterMailAddonTests
    {
        const string Key = @"SOFTWARE\Minonex\WEBppliance";

        [Fact]
        public void WritesMailAddonRegistryAndServerXmlAndRerunOverwrites()
        {
            string panel = Run.TempDir();
            // The template lives under InstallPath/cp/admin/bin/serviceComponents/mail, and the
            // generated XML is written beside it.
            string mailDir = Path.Combine(panel, "cp", "admin", "bin", "serviceComponents", "mail");
            Directory.CreateDirectory(mailDir);
            File.WriteAllText(Path.Combine(mailDir, "mail.xml"),
                "<service name=\"%MAIL_SERVER_NAME%\" version=\"%MAIL_SERVER_VERSION%\" l10n=\"%MAIL_SERVER_L10N_NAME%\"/>");
            // The mailaddon subkey is removed first (false: no error if it is absent), so the
            // later null check on 3xcompliantapi reflects this run only.
            Registry.LocalMachine.DeleteSubKeyTree(Key + @"\mailaddon", false);
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Key))
                k.SetValue("InstallPath", panel + "/");
            // SystemDrive points at the temp folder, and that is where register_mail.log is
            // expected.
            Environment.SetEnvironmentVariable("SystemDrive", panel);

            // The last step (registerService.vbs through the shell) needs Windows Script Host.
            Run.Main("RegisterMailAddon", "RegisterMailAddon.RegisterMailAddon", "Acme", "AcmeMail", "2.1", ".pl", "perl", "-w");

            // The first run passes six arguments: vendor, server name, version, extension,
            // interpreter and interpreter parameters. With no seventh argument, 3xcompliantapi
            // stays unset.
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(Key + @"\mailaddon"))
            {
                Assert.Equal("Acme", k.GetValue("VendorName"));
                Assert.Equal("AcmeMail", k.GetValue("MailServerName"));
                Assert.Equal("-w", k.GetValue("MailAPIInterpreterParams"));
                Assert.Null(k.GetValue("3xcompliantapi"));
            }
            // Both the name and the l10n placeholders take the server name. The file is named from
            // the server name and the version.
            Assert.Equal("<service name=\"AcmeMail\" version=\"2.1\" l10n=\"AcmeMail\"/>",
                File.ReadAllText(Path.Combine(mailDir, "AcmeMail_2.1.xml")));
            Assert.Contains("Registry settings done", File.ReadAllText(Path.Combine(panel, "register_mail.log")));

            // second run: the key is reopened, values replaced, the optional 7th written
            Run.Main("RegisterMailAddon", "RegisterMailAddon.RegisterMailAddon", "Acme", "AcmeMail", "3.0", ".py", "python", "-u", "yes");
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(Key + @"\mailaddon"))
            {
                Assert.Equal("3.0", k.GetValue("MailServerVersion"));
                Assert.Equal("python", k.GetValue("MailAPIInterpreter"));
                Assert.Equal("yes", k.GetValue("3xcompliantapi"));
            }
            // A new version gives a new file name, AcmeMail_3.0.xml.
            Assert.True(File.Exists(Path.Combine(mailDir, "AcmeMail_3.0.xml")));
        }

        [Fact]
        public void WrongArgumentCountPrintsUsageAndFails()
        {
            // Main's return value comes back boxed through Run.Main.
            Assert.Equal(1, Run.Main("RegisterMailAddon", "RegisterMailAddon.RegisterMailAddon", "Acme", "AcmeMail"));
        }
    }
}
