/*
 * Runs addobj.exe, and once updateLicense.exe, with faulty command lines. Each run must end with
 * exit code 1 and print the usage, an XML parse error or nothing, without reaching
 * PerformOperationOnObject. The last test calls Operation.GetPropertyValue in process on a tree
 * built by EXMLParser.
 */
using System;
using Minonex.Lib.WVH;
using Minonex.WinPro.CLI;
using Xunit;

namespace Tests.WinProCLI
{
    // The rules of Operation's command line and XML handling that every program rests on.
    public class CommandLineTests
    {
        /// <summary>
        /// Only the start of the usage line is matched, so the match holds whatever types the
        /// program lists.
        /// </summary>
        const string AddUsage = "Usage: addobj.exe -t";

        static int Add(out string output, params string[] args)
        {
            return Cli.Run("053_MinonexWinProCLI", "addobj.exe", out output, args);
        }

        [Fact]
        public void UnknownObjectTypeGivesTheUsage()
        {
            string output;
            // "printer" is not a type that addobj.exe accepts.
            Assert.Equal(1, Add(out output, "-t", "printer", "-s", "<x/>", "-u", "sp", "-p", "pw"));
            Assert.Contains(AddUsage, output);
        }

        [Fact]
        public void MissingPasswordGivesTheUsage()
        {
            string output;
            // four arguments pass Main's count check; a flag given last with no value is ignored
            Assert.Equal(1, Add(out output, "-t", "org", "-s", "<x/>", "-u", "sp", "-p"));
            Assert.Contains(AddUsage, output);
            Assert.DoesNotContain("PerformOperationOnObject", output);
        }

        [Fact]
        public void XmlFileNameWithoutXmlGivesTheUsage()
        {
            string output;
            // The -f name /tmp/org.txt holds no "xml", which is enough to get the usage.
            Assert.Equal(1, Add(out output, "-t", "org", "-f", "/tmp/org.txt", "-u", "sp", "-p", "pw"));
            Assert.Contains(AddUsage, output);
        }

        [Fact]
        public void BrokenXmlStopsBeforeTheOperation()
        {
            string output;
            // The XML is left unclosed, so the parse error is printed and the run stops before the
            // operation.
            Assert.Equal(1, Add(out output, "-t", "org", "-s", "<org><generalinfo>", "-u", "sp", "-p", "pw"));
            Assert.Contains("An error was encountered while parsing the xml.", output);
            Assert.DoesNotContain("PerformOperationOnObject", output);
        }

        [Fact]
        public void QuietModeLogsNothing()
        {
            string output;
            // With -q nothing is printed, even though the run still exits with 1.
            Assert.Equal(1, Add(out output, "-t", "reseller", "-s", "<r><property name='ShortName'>res1</property></r>", "-u", "sp", "-p", "pw", "-q"));
            Assert.Equal("", output.Trim());
        }

        [Fact]
        public void UpdateLicenseWantsTheUpdatelicenseTypeFirst()
        {
            string output;
            // The same arguments with -u and -p before -t give the usage, so the order of the
            // flags counts.
            Assert.Equal(1, Cli.Run("057_MinonexWinProCLI", "updateLicense.exe", out output, "-u", "sp", "-p", "pw", "-t", "updatelicense", "-s", "<l/>"));
            Assert.Contains("Usage: updateLicense.exe", output);
            Assert.DoesNotContain("PerformOperationOnObject", output);
        }

        [Fact]
        public void PropertyValueIsTheFirstDirectPropertyOrNull()
        {
            EXMLNode root = EXMLParser.EXMLParse(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(
                "<org><property name='ShortName'>a</property><property name='ShortName'>b</property>" +
                "<generalinfo><property name='DisplayName'>inner</property></generalinfo></org>")));
            // Of two ShortName properties the first wins. DisplayName sits inside generalinfo, not
            // directly under the root, so the result is null.
            Assert.Equal("a", Operation.GetPropertyValue(root, "ShortName"));
            Assert.Null(Operation.GetPropertyValue(root, "DisplayName"));
        }
    }
}
