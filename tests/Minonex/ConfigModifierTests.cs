/*
 * Drives the ConfigModifier program through Program.Main by passing a SOAP-serialised
 * DictionaryEntry array and a property, type, value and action, then parses the printed SOAP back.
 * The Soap and Read helpers are inverses of each other, so a test can build an input table and
 * inspect the output as a Hashtable. The file test uses the "-f" mode, where each config element
 * of an XML file carries its own properties and SOAP string, and checks the rewritten file.
 */
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Soap;
using System.Text;
using Xunit;

namespace Tests.Minonex
{
    // Runs the program's Main with the console caught and writes the panel key: one at a time with
    // the other tests in the PanelRegistry collection.
    [Collection("PanelRegistry")]
    public class ConfigModifierTests
    {
        /// <summary>
        /// Serialises the entries as one DictionaryEntry[] with SoapFormatter and returns the UTF-8
        /// text, the shape Read expects back.
        /// </summary>
        static string Soap(params DictionaryEntry[] entries)
        {
            MemoryStream ms = new MemoryStream();
            new SoapFormatter().Serialize(ms, entries);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        /// <summary>
        /// Deserialises a DictionaryEntry[] and copies it into a table; a later duplicate key
        /// overwrites an earlier one.
        /// </summary>
        static Hashtable Read(string soap)
        {
            Hashtable h = new Hashtable();
            foreach (DictionaryEntry de in (DictionaryEntry[])new SoapFormatter().Deserialize(new MemoryStream(Encoding.UTF8.GetBytes(soap))))
                h[de.Key] = de.Value;
            return h;
        }

        [Fact]
        public void AddsTypedSettingToSoapConfig()
        {
            string soap = Soap(new DictionaryEntry("homedir", @"C:\sites\a"));
            // Arguments after the type name: SOAP text, property name, type name, value and
            // action; the expected 5 shows the value is stored as an int, not a string.
            string output = Program.Main("ConfigModifier", "ConfigModifier.ConfigModifier", soap, "MaxConn", "int", "5", "Add");
            Hashtable h = Read(output.Trim());
            Assert.Equal(5, h["MaxConn"]);
            Assert.Equal(@"C:\sites\a", h["homedir"]);
        }

        [Fact]
        public void DeletesSetting()
        {
            string soap = Soap(new DictionaryEntry("homedir", @"C:\sites\a"), new DictionaryEntry("MaxConn", 5));
            Hashtable h = Read(Program.Main("ConfigModifier", "ConfigModifier.ConfigModifier", soap, "MaxConn", "int", "0", "Delete").Trim());
            Assert.False(h.ContainsKey("MaxConn"));
            Assert.True(h.ContainsKey("homedir"));
        }

        [Fact]
        public void RewritesEveryConfigOfAFile()
        {
            string dir = Program.TempDir();
            string input = Path.Combine(dir, "in.xml"), output = Path.Combine(dir, "out.xml");
            // One config with id 7 whose Replace action takes "C:|D:" as old and new text; the
            // test expects homedir to change from the C: path to the D: path.
            File.WriteAllText(input, "<main><config><property name=\"id\">7</property><property name=\"property\">homedir</property>"
                + "<property name=\"val\">C:|D:</property><property name=\"type\">string</property><property name=\"action\">Replace</property>"
                + "<property name=\"soapstring\">" + Soap(new DictionaryEntry("homedir", @"C:\sites\a")) + "</property></config></main>");

            Program.Main("ConfigModifier", "ConfigModifier.ConfigModifier", "-f", input, output);

            string written = File.ReadAllText(output);
            // The output keeps the config's id and is followed by its soapstring element.
            Assert.Contains("<config><id>7</id><soapstring>", written);
            // The SOAP envelope is cut out between its opening tag and the closing soapstring tag
            // so Read can parse it alone.
            int start = written.IndexOf("<SOAP-ENV:Envelope"), end = written.IndexOf("</soapstring>");
            Assert.Equal(@"D:\sites\a", Read(written.Substring(start, end - start))["homedir"]);
        }
    }
}
