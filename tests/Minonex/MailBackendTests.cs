using System;
using System.IO;
using Minonex.Services.mail.Backend;
using Xunit;

namespace Tests.Minonex
{
    // The mail add-on's API scripts (here small shell scripts) under <InstallPath>mailapi run
    // through the vendor's interpreter named in the mailaddon key.
    // Shares the panel key's InstallPath and mailaddon values with other tests: one at a time (PanelRegistry).
    [Collection("PanelRegistry")]
    public class MailBackendTests
    {
        static string Install()
        {
            string root = Program.TempDir();
            Directory.CreateDirectory(Path.Combine(root, "mailapi"));
            Directory.CreateDirectory(Path.Combine(root, "Logs"));
            // Interpreter: takes the script path the server builds (with Windows separators) and runs it.
            string interpreter = Path.Combine(root, "interpreter.sh");
            File.WriteAllText(interpreter, "#!/bin/sh\nf=$(printf %s \"$1\" | tr '\\\\' /)\nshift\nexec /bin/sh \"$f\" \"$@\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + interpreter).WaitForExit();
            Program.Appliance("InstallPath", root + "/");
            Program.Key(@"SOFTWARE\Minonex\WEBppliance\mailaddon", "VendorName", "Vendor", "MailServerName", "Mail", "MailServerVersion", "1",
                "MailAPIExtension", "sh", "MailAPIInterpreter", interpreter, "MailAPIInterpreterParams", "");
            return root;
        }

        [Fact]
        public void RunsTheVendorsMailApiScriptWithTheArguments()
        {
            string root = Install();
            File.WriteAllText(Path.Combine(root, "mailapi", "adduser.sh"), "echo \"added $2@$1\"\n");

            string stdout;
            new mailBackendServer().InvokeMailAPI("adduser", new[] { "mail.example", "bob" }, out stdout);

            Assert.Equal("added bob@mail.example", stdout.Trim());
        }

        [Fact]
        public void ReportsAFailingScriptWithItsOutput()
        {
            string root = Install();
            File.WriteAllText(Path.Combine(root, "mailapi", "deleteuser.sh"), "echo no such user >&2\nexit 3\n");

            string stdout;
            Exception e = Assert.Throws<Exception>(() => new mailBackendServer().InvokeMailAPI("deleteuser", new[] { "mail.example", "bob" }, out stdout));
            Assert.Contains("no such user", e.Message);
        }

        [Fact]
        public void RefusesAnApiTheVendorDidNotImplement()
        {
            Install();
            string stdout;
            Exception e = Assert.Throws<Exception>(() => new mailBackendServer().InvokeMailAPI("setquota", new string[0], out stdout));
            Assert.Contains("not implemented", e.Message);
        }
    }
}
