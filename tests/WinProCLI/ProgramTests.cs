/*
 * Each test first calls Usage, which runs the program without arguments and asserts exit code 1,
 * and checks the usage line listing the types the program takes. It then runs the program with -t,
 * the XML through -s (addobj.exe reads it from a file through -f), and -u and -p. It checks the
 * exit code, the line the program logs on entering its operation, and either the engine call in
 * the logged stack or the absence of a login line. Each program is found by its build folder, such
 * as 043_MinonexWinProCLI.
 */
using System;
using System.IO;
using Xunit;

namespace Tests.WinProCLI
{
    // One test per program: with no arguments it prints its usage and fails; with the XML its usage
    // describes it parses the command line and the XML and goes on until the object class logs in to
    // the provisioning engine. No engine runs here, so the run stops there with the program's own
    // error handling.
    public class ProgramTests
    {
        const string Engine = "Minonex.Client.Backend.LogIn";   // the engine call in the logged stack
        const string OpError = "An error was encountered while performing the operation.";

        /// <summary>
        /// The exit code is asserted here, so callers check only the text.
        /// </summary>
        static string Usage(string part, string exe)
        {
            string output;
            Assert.Equal(1, Cli.Run(part, exe, out output));
            return output;
        }

        [Fact]
        public void UpdateObjUpdatesAnOrgUpToTheEngineLogin()
        {
            Assert.Contains("Usage: UpdateObj.exe -t <org | reseller | user | usertemplate | dbtool | skin>", Usage("043_MinonexWinProCLI", "UpdateObj.exe"));
            string output;
            int rc = Cli.Run("043_MinonexWinProCLI", "UpdateObj.exe", out output, "-t", "org", "-s",
                "<org><generalinfo><property name='ShortName'>site1</property></generalinfo></org>", "-u", "sp", "-p", "pw");
            // UpdateObj.exe returns 1 after the failed login and prints the operation error
            // together with the engine stack.
            Assert.Equal(1, rc);
            Assert.Contains("Inside UpdateObj PerformOperationOnObject", output);
            Assert.Contains(OpError, output);
            Assert.Contains(Engine, output);
        }

        [Fact]
        public void SuspendObjSuspendsAResellerUpToTheEngineLogin()
        {
            Assert.Contains("Usage: SuspendObj.exe -t <suspendorg | suspendreseller>", Usage("046_MinonexWinProCLI", "SuspendObj.exe"));
            string output;
            int rc = Cli.Run("046_MinonexWinProCLI", "SuspendObj.exe", out output, "-t", "suspendreseller", "-s",
                "<r><property name='ResellerShortName'>res1</property><property name='ApplySettingsOn'>0</property>" +
                "<property name='IsSuspended'>true</property><property name='AdministrativeAccess'>false</property></r>", "-u", "sp", "-p", "pw");
            // SuspendResObject logs the failed login itself and the program ends normally.
            Assert.Equal(0, rc);
            Assert.Contains("Inside Suspend Object.", output);
            // The check is case-sensitive: this program's line starts with "Login", while
            // SetConfig.exe and updateLicense.exe are checked for "login done".
            Assert.DoesNotContain("Login done", output);
        }

        [Fact]
        public void SetConfigSetsTheThresholdUpToTheEngineLogin()
        {
            Assert.Contains("Usage: SetConfig.exe -t <setconfig>", Usage("051_MinonexWinProCLI", "SetConfig.exe"));
            string output;
            int rc = Cli.Run("051_MinonexWinProCLI", "SetConfig.exe", out output, "-t", "setconfig", "-s",
                "<config><property name='QuotaUsageThreshold'>80</property></config>", "-u", "sp", "-p", "pw");
            // Like SuspendObj.exe, SetConfig.exe ends with 0 although the login fails.
            Assert.Equal(0, rc);
            Assert.Contains("Inside Set Config", output);
            Assert.DoesNotContain("login done", output);
        }

        [Fact]
        public void AddObjAddsAnOrgFromAnXmlFileUpToTheEngineLogin()
        {
            Assert.Contains("Usage: addobj.exe -t <org | reseller | user | usertemplate | mssqldb | dbtool | skin>", Usage("053_MinonexWinProCLI", "addobj.exe"));
            // Cli.XmlFile writes the XML to a fresh lower-case temp file, which -f then names.
            string file = Cli.XmlFile("<org><generalinfo><property name='ShortName'>site1</property><property name='TemplateName'>Basic</property></generalinfo>" +
                "<admin><property name='UserName'>admin@site1</property></admin><service name='WebHosting' version='2.0.0'><property name='Type'>namebased</property></service></org>");
            string output;
            int rc = Cli.Run("053_MinonexWinProCLI", "addobj.exe", out output, "-t", "org", "-f", file, "-u", "sp", "-p", "pw");
            // The run of addobj.exe from a file logs "Inside Provision" and exits with 1.
            Assert.Equal(1, rc);
            Assert.Contains("Inside Provision", output);
            Assert.Contains(Engine, output);
        }

        [Fact]
        public void UpdateLicenseSendsNoKeyWithoutTheEngine()
        {
            Assert.Contains("Usage: updateLicense.exe -t <updatelicense>", Usage("057_MinonexWinProCLI", "updateLicense.exe"));
            string output;
            // The key goes in a licensekey property of a license element.
            int rc = Cli.Run("057_MinonexWinProCLI", "updateLicense.exe", out output, "-t", "updatelicense", "-s",
                "<license><property name='licensekey'>abcd-efgh</property></license>", "-u", "sp", "-p", "pw");
            // Only usage errors return 1; the failure is in the log, and no licence was set.
            Assert.Equal(0, rc);
            Assert.Contains(OpError, output);
            Assert.Contains(Engine, output);
            Assert.DoesNotContain("login done", output);
        }

        [Fact]
        public void GetInfoObjShowsAResellerUpToTheEngineLogin()
        {
            Assert.Contains("Usage: GetInfoObj.exe -t <org | reseller | dbtool | powertool>", Usage("058_MinonexWinProCLI", "GetInfoObj.exe"));
            string output;
            int rc = Cli.Run("058_MinonexWinProCLI", "GetInfoObj.exe", out output, "-t", "reseller", "-s",
                "<reseller><property name='ShortName'>res1</property></reseller>", "-u", "sp", "-p", "pw");
            // GetInfoObj.exe takes a single reseller element that names it by ShortName.
            Assert.Equal(1, rc);
            Assert.Contains("Inside GetinfoObj PerformOperationOnObject", output);
            Assert.Contains(Engine, output);
        }

        [Fact]
        public void DeleteObjDeletesAUserUpToTheEngineLogin()
        {
            Assert.Contains("Usage: Deleteobj.exe -t <org | reseller | user | usertemplate | mssqldb | dbtool | skin>", Usage("072_MinonexWinProCLI", "Deleteobj.exe"));
            string output;
            int rc = Cli.Run("072_MinonexWinProCLI", "Deleteobj.exe", out output, "-t", "user", "-s",
                "<user><property name='name'>joe@site1</property></user>", "-u", "sp", "-p", "pw");
            Assert.Equal(1, rc);
            Assert.Contains("Inside DelObj PerformOperationOnObject", output);
            Assert.Contains(Engine, output);
        }

        [Fact]
        public void ExportObjExportsOrgsUpToTheEngineLogin()
        {
            Assert.Contains("Usage: ExportObj.exe -t <org>", Usage("078_MinonexWinProCLI", "ExportObj.exe"));
            string output;
            // ExportObj.exe and ImportObj.exe take a list: org elements inside an orgs root, each
            // with its own properties.
            int rc = Cli.Run("078_MinonexWinProCLI", "ExportObj.exe", out output, "-t", "org", "-s",
                "<orgs><org><property name='ShortName'>site1</property><property name='ConfigOnly'>false</property>" +
                "<property name='WithAllUsers'>true</property></org></orgs>", "-u", "sp", "-p", "pw");
            // Like most programs here, this one exits with 1 after the failed login.
            Assert.Equal(1, rc);
            Assert.Contains("Inside OperationExport PerformOperationOnObject", output);
            Assert.Contains(Engine, output);
        }

        [Fact]
        public void ImportObjImportsOrgsUpToTheEngineLogin()
        {
            Assert.Contains("Usage: ImportObj.exe -t <org>", Usage("084_MinonexWinProCLI", "ImportObj.exe"));
            string output;
            int rc = Cli.Run("084_MinonexWinProCLI", "ImportObj.exe", out output, "-t", "org", "-s",
                "<orgs><org><property name='ShortName'>site1</property><property name='ExportImportPath'>/tmp/site1</property></org></orgs>", "-u", "sp", "-p", "pw");
            Assert.Equal(1, rc);
            Assert.Contains("Inside OperationImport PerformOperationOnObject", output);
            Assert.Contains(Engine, output);
        }
    }
}
