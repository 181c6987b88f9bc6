/*
 * Exercises three libraries: the internal WebServices.Common helpers, reached by reflection
 * through Run.Type; the native size of the TRUSTEE struct; and WVHConfig reading server settings
 * from the appliance's registry key.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Minonex.Services.WebHosting;
using Xunit;

namespace Tests.Standalone
{
    public class WebServicesCommonTests
    {
        /// <summary>
        /// Finds the public static method whose parameter types match the arguments' runtime types
        /// exactly, so no argument may be null. A TargetInvocationException is unwrapped so that
        /// Assert.Throws sees the helper's own exception.
        /// </summary>
        static object Call(string type, string method, params object[] args)
        {
            Type t = Run.Type("CommunityServer.WebServices.Common", "CommunityServer.WebServices.Common." + type);
            try { return t.GetMethod(method, BindingFlags.Static | BindingFlags.Public, null, Array.ConvertAll(args, a => a.GetType()), null).Invoke(null, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        [Fact]
        public void FileComponentEncodingEscapesAndDecodesBack()
        {
            // The space and the '!' are replaced when encoding, and decoding the result gives back
            // the same name.
            Assert.Equal("a-b_2100_.txt", Call("Utilities", "UrlEncodeFileComponent", "a b!.txt"));
            Assert.Equal("a b!.txt", Call("Utilities", "UrlDecodeFileComponent", "a-b_2100_.txt"));
            // names ending in a guarded extension keep no bare period
            Assert.Equal("web_2E00_config", Call("Utilities", "UrlEncodeFileComponent", "web.config"));
        }

        [Fact]
        public void ArgumentGuardThrowsWithTheMessageDescription()
        {
            Type messages = Run.Type("CommunityServer.WebServices.Common", "CommunityServer.WebServices.Common.ExceptionMessage");
            // ExceptionMessage is only reachable by reflection, so its value is parsed by name. An
            // empty string must throw just as null would.
            ArgumentNullException e = Assert.Throws<ArgumentNullException>(() =>
                Call("ArgumentHelper", "AssertNotNullOrEmpty", "", "name", Enum.Parse(messages, "CannotBeNullOrEmpty")));
            Assert.Equal("name", e.ParamName);
            Assert.StartsWith("Cannot be null or empty.", e.Message);
        }
    }

    public class Win32StructsTests
    {
        [Fact]
        public void TrusteeHasTheNativeLayoutSize()
        {
            // pointer, three 32-bit enums, pointer (padded to pointer alignment)
            Assert.Equal(IntPtr.Size == 8 ? 32 : 20, Marshal.SizeOf(typeof(Microsoft.Win32.Security.Win32Structs.TRUSTEE)));
        }
    }

    public class WVHConfigTests
    {
        [Fact]
        public void ReadsServerSettingsFromTheRegistry()
        {
            // The appliance's key (Mono's registry store keeps the subkey name in lower case).
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Minonex\WEBppliance"))
            {
                k.SetValue("ServerFQDN", "web.example.test");
                k.SetValue("NamebasedIP", "127.0.0.2:80,127.0.0.3:80");
                k.SetValue("SiteDataPath", "/srv/sites");
            }

            // ServerFQDN is split at its first dot into host name and domain.
            Assert.Equal(@"SOFTWARE\Minonex\WEBppliance", WVHConfig.SDPKEY);
            Assert.Equal("web", WVHConfig.ServerHostname);
            Assert.Equal("example.test", WVHConfig.ServerDomain);
            // Only the address of the first comma-separated entry is returned, without its port.
            Assert.Equal("127.0.0.2", WVHConfig.NameBasedIP);
            Assert.Equal("/srv/sites", WVHConfig.SiteDataPath);
        }
    }
}
