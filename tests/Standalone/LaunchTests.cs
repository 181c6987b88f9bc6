/*
 * Checks that Launch's Main starts the certificate and DNS installers found under the
 * CPInstallPath registry value. The test puts a shell script at each expected path under a temp
 * folder, and each script appends its own file name to a marker file. It then points the registry
 * value at that folder, runs Main and waits for both lines.
 */
using System;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace Tests.Standalone
{
    public class LaunchTests
    {
        [Fact]
        public void StartsCertAndDnsInstallersUnderCPInstallPath()
        {
            string cp = Run.TempDir();
            string marker = Path.Combine(cp, "ran.txt");
            Directory.CreateDirectory(Path.Combine(cp, "bin", "servicecomponents", "w3svc"));
            foreach (string exe in new[] { "bin/servicecomponents/w3svc/DefaultCertInstaller.exe", "bin/DNSInstaller.exe" })
            {
                string path = Path.Combine(cp, exe);
                File.WriteAllText(path, "#!/bin/sh\necho \"$(basename \"$0\")\" >> '" + marker + "'\n");
                // The scripts only run as programs once they are executable.
                System.Diagnostics.Process.Start("chmod", "+x '" + path + "'").WaitForExit();
            }
            // The install path is stored with a trailing slash.
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Minonex\WEBppliance"))
                k.SetValue("CPInstallPath", cp + "/");

            Run.Main("Launch", "Launch.Launch", new string[0]);

            // Polls for up to 100 × 100 ms, about ten seconds, until both installers have written
            // their line, because the test does not assume Main waits for them.
            for (int i = 0; i < 100 && (!File.Exists(marker) || File.ReadAllLines(marker).Length < 2); i++)
                Thread.Sleep(100);
            string[] ran = File.ReadAllLines(marker);
            // The run order is not fixed, so the lines are sorted. Ordinal order puts
            // "DNSInstaller.exe" first because 'N' sorts before 'e'.
            Array.Sort(ran, StringComparer.Ordinal);
            Assert.Equal(new[] { "DNSInstaller.exe", "DefaultCertInstaller.exe" }, ran);
        }
    }
}
