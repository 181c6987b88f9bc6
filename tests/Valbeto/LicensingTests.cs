/*
 * Checks licensing with no license installed. Every query reports the unlicensed state, and
 * UpdateLicense rejects text that is not a license, an unsigned license, and one signed with an
 * unexpected key. The self-signed case also checks that no .lic file was written to the Licenses
 * folder under the base directory and that no feature turned on.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using Valbeto.Registration;
using Xunit;

namespace Tests.Valbeto
{
    public class LicensingTests
    {
        [Fact]
        public void WithNoLicenceInstalledEverythingIsUnlicensed()
        {
            Assert.False(Licensing.CommunityServer.IsCommercial);
            Assert.Empty(Licensing.CommunityServer.Keys);
            Assert.False(Licensing.CommunityServer.IsComponentEnabled("Points"));
            Assert.False(Licensing.CommunityServer.IsComponentEnabled("Reporting"));
            Assert.False(Licensing.CommunityServer.HasExpiration);
            Assert.True(Licensing.CommunityServer.DisplayBranding);
            Assert.Equal(0, Licensing.CommunityServer.NumberOfForums);
            Assert.Equal(0, MailGateway.NumberOfLists);
            Assert.False(Licensing.Evolution.IsLicensed);
            Assert.False(Licensing.Licenses.ContainsKey("NewsGateway"));
            // There are no stored values, so reading a named value throws KeyNotFoundException
            // instead of giving a default.
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => Licensing.CommunityServer.GetValue<object>("IsCommercial"));
        }

        [Fact]
        public void SelfSignedLicenceIsRefusedAndNotStored()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<License product=\"CommunityServer\"><Property name=\"IsCommercial\" value=\"true\" /><Component name=\"Points\" /></License>");
            // A fresh RSA key gives a valid enveloped XML signature made with a key the licensing
            // code does not accept.
            using (RSA key = new RSACryptoServiceProvider(1024))
            {
                SignedXml signed = new SignedXml(doc);
                signed.SigningKey = key;
                // The empty reference URI signs the whole document, and the enveloped transform
                // leaves the signature element out of the digest.
                Reference reference = new Reference("");
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                signed.AddReference(reference);
                signed.ComputeSignature();
                doc.DocumentElement.AppendChild(doc.ImportNode(signed.GetXml(), true));
            }

            Assert.Throws<LicenseException>(() => Licensing.UpdateLicense(doc.OuterXml));

            Assert.False(File.Exists(Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Licenses"), "CommunityServer.lic")));
            Assert.False(Licensing.CommunityServer.IsComponentEnabled("Points"));
            Assert.False(Licensing.CommunityServer.IsCommercial);
        }

        [Fact]
        public void TextThatIsNoLicenceIsRefused()
        {
            Assert.Throws<LicenseException>(() => Licensing.UpdateLicense("not a licence"));
            // A well-formed license element without a signature is refused too.
            Assert.Throws<LicenseException>(() => Licensing.UpdateLicense("<License product=\"CommunityServer\" />"));
        }
    }
}
