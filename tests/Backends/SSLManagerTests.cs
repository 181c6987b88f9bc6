/*
 * Runs an SSL manager through a full certificate cycle: make a request, answer it with a
 * certificate signed by a throwaway authority, install it for the organization, assign it to the
 * site and remove it again. Two more tests check the refusals for a missing site and for a quote
 * in a path.
 */
using System;
using System.Collections;
using System.IO;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using SSL;
using Xunit;
using Program = Tests.Minonex.Program;

namespace Tests.Backends
{
    // The certificate component is the stand-in stubs/CertificateManager.
    public class SSLManagerTests
    {
        static Hashtable Request(string commonName)
        {
            return new Hashtable { { "Country", "US" }, { "State", "CA" }, { "Location", "Town" }, { "Email", "a@site.example" },
                { "Organization", "Org" }, { "OrgUnit", "Web" }, { "CommonName", commonName } };
        }

        // What a certifying authority sends back for the request.
        static string Answer(string request)
        {
            // The PEM markers are stripped and the rest is base64-decoded;
            // Convert.FromBase64String skips the line breaks left inside.
            string body = request.Replace("-----BEGIN CERTIFICATE REQUEST-----", "").Replace("-----END CERTIFICATE REQUEST-----", "");
            Pkcs10CertificationRequest csr = new Pkcs10CertificationRequest(Convert.FromBase64String(body));
            RsaKeyPairGenerator g = new RsaKeyPairGenerator();
            g.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            // Each call makes a new RSA key to act as issuer; the certificate carries the
            // request's subject and public key and is returned as base64 DER without PEM markers.
            AsymmetricCipherKeyPair ca = g.GenerateKeyPair();
            X509V3CertificateGenerator gen = new X509V3CertificateGenerator();
            gen.SetSerialNumber(BigInteger.One);
            gen.SetIssuerDN(new X509Name("CN=Test CA"));
            gen.SetSubjectDN(csr.GetCertificationRequestInfo().Subject);
            gen.SetNotBefore(new DateTime(2024, 1, 2));
            gen.SetNotAfter(new DateTime(2026, 1, 2));
            gen.SetPublicKey(csr.GetPublicKey());
            return Convert.ToBase64String(gen.Generate(new Asn1SignatureFactory("SHA256WITHRSA", ca.Private)).GetEncoded());
        }

        [Fact]
        public void AnsweredRequestIsInstalledForTheOrganizationAndAssignedToTheSite()
        {
            SSLManager ssl = new SSLManager("org1", 7);
            string request = ssl.GenRequest(Request("www.site.example"));
            Assert.StartsWith("-----BEGIN CERTIFICATE REQUEST-----\n", request);

            ssl.InstallCertForOrganization(Answer(request), Path.Combine(Program.TempDir(), "SSLCert.cer"));
            Hashtable certs = ssl.EnumerateCertForOrganization();
            // Takes the entry under the first key of the organization's certificates.
            Hashtable cert = (Hashtable)certs[new ArrayList(certs.Keys)[0]];
            Assert.Equal("www.site.example", cert["CommonName"]);
            // The expiry comes back as year, month, day, hour, minute and second, matching the
            // value set in Answer.
            Assert.Equal(new[] { 2026, 1, 2, 0, 0, 0 }, (int[])cert["TimeNotAfter"]);

            // The certificate's KeyId bytes select it for the site; after it is removed, reading
            // the site's certificate throws.
            ssl.AssignCertToSite((byte[])cert["KeyId"]);
            Assert.Equal("Web", ssl.GetSiteCertInfo()["OrgUnit"]);
            ssl.RemoveCertFromSite();
            Assert.Throws<Exception>(() => ssl.GetSiteCertInfo());
        }

        [Fact]
        public void SiteOperationsNeedASite()
        {
            Exception e = Assert.Throws<Exception>(() => new SSLManager().GetSiteCertInfo());
            Assert.Equal("MSGID_WVH_1A6966E2", e.Message);
            // A null organization is refused already in the constructor.
            Assert.Throws<Exception>(() => new SSLManager(null, 3));
        }

        [Fact]
        public void DefaultCertificateRefusesAQuoteInThePath()
        {
            // A double quote in the path is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => new SSLManager("org1", 7).AssignOpenSSLDefaultCertificate(7, "C:\\a\"b", new Hashtable()));
        }
    }
}
