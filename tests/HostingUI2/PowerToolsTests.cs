/*
 * Checks how PowerToolXMLData parses a tool definition read through a TextReader: the key and
 * names, the upgrade list, and each option's type, properties and flags. It also checks that a
 * document lacking its description element is rejected.
 */
using System;
using System.IO;
using Minonex.Services.PowerTools;
using Xunit;

namespace Tests.HostingUI2
{
    // 103: a power tool (a web application a site can install) is described by its definition file;
    // the panel reads name, version, upgrades and the options the installer asks for from it.
    public class PowerToolsTests
    {
        /// <summary>
        /// Has one upgrade entry and two options. admin_pass sets its flags and has a password
        /// SingleInput with a default; title sets no flags and has no input element, so it
        /// exercises the defaults.
        /// </summary>
        private const string Definition =
            "<dsp><dspDescription>" +
            "<shortname>blog</shortname><version>2.1</version><dapiversion>1</dapiversion><dapirelease>3</dapirelease>" +
            "<longname>Blog engine</longname><shortDescription>A weblog</shortDescription><type>php</type><url>http://127.0.0.1/blog</url>" +
            "<upgrades><oldversion><shortname>blog</shortname><version>2.0</version></oldversion></upgrades>" +
            "<option name=\"admin_pass\" hidden=\"0\" reconfigure=\"1\" install=\"0\"><title>Password</title>" +
            "<SingleInput password=\"1\"><default>secret</default></SingleInput></option>" +
            "<option name=\"title\"><title>Title</title></option>" +
            "</dspDescription></dsp>";

        [Fact]
        public void ToolDefinitionIsRead()
        {
            PowerToolXMLData tool = new PowerToolXMLData(new StringReader(Definition));
            Assert.Equal("blog", tool.Key.ShortName);
            Assert.Equal("2.1", tool.Key.Version);
            Assert.Equal("Blog engine", tool.Name);
            Assert.Equal("php", tool.Type);
            PowerToolKey old = Assert.Single(tool.Upgrades);
            Assert.Equal("2.0", old.Version);
            // The upgrade entry has no dapiversion element, so the field comes back empty rather
            // than null.
            Assert.Equal("", old.DAPIVersion);

            PowerToolOption pass = tool.Options["admin_pass"];
            Assert.Equal(PowerToolOptionType.SingleInput, pass.Type);
            Assert.True(pass.GetBoolProperty("password"));
            Assert.Equal("secret", pass.Properties["default"]);
            // Only "1" is true; install and upgrade default to true, the other flags to false.
            Assert.False(pass.Install);
            Assert.True(pass.Reconfigure);
            Assert.True(pass.Upgrade);
            PowerToolOption title = tool.Options["title"];
            Assert.True(title.Install);
            Assert.False(title.Hidden);
            // An option with no input element gets type None.
            Assert.Equal(PowerToolOptionType.None, title.Type);
        }

        [Fact]
        public void DefinitionWithoutDescriptionIsRefused()
        {
            // xUnit's Assert.Throws matches the exact type, so parsing must throw Exception
            // itself, not a subclass.
            Assert.Throws<Exception>(() => new PowerToolXMLData(new StringReader("<dsp/>")));
        }
    }
}
