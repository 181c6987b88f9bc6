using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Web;
using System.Xml;

namespace Valbeto.Registration
{
    /// <summary>
    /// The licences installed for the site: files *.lic in the folder Licenses of the application
    /// root. Only a licence signed with the product's licence key and not expired counts. The
    /// public half of that key is not part of this source (it is looked for as the embedded
    /// resource "Valbeto.Registration.LicenseKey.xml"); without it no licence verifies, so every
    /// licence is refused and the site runs unlicensed.
    /// </summary>
    internal static class LicenseStore
    {
        private const string KeyResourceName = "Valbeto.Registration.LicenseKey.xml";
        private static readonly object locker = new object();
        private static Dictionary<string, License> licenses;

        /// <summary>The folder the licence files are read from and written to.</summary>
        public static string Folder
        {
            get
            {
                string root = System.Web.Hosting.HostingEnvironment.IsHosted ? HttpRuntime.AppDomainAppPath : AppDomain.CurrentDomain.BaseDirectory;
                return Path.Combine(root, "Licenses");
            }
        }

        /// <summary>Valid licences by product name (case-insensitive).</summary>
        public static IDictionary<string, License> Licenses
        {
            get
            {
                lock (locker)
                {
                    if (licenses == null)
                        licenses = Load();
                    return licenses;
                }
            }
        }

        public static License Get(string product)
        {
            License license;
            return Licenses.TryGetValue(product, out license) ? license : null;
        }

        private static Dictionary<string, License> Load()
        {
            Dictionary<string, License> loaded = new Dictionary<string, License>(StringComparer.OrdinalIgnoreCase);
            string folder = Folder;
            if (!Directory.Exists(folder))
                return loaded;
            foreach (string file in Directory.GetFiles(folder, "*.lic"))
            {
                try
                {
                    License license = Verify(File.ReadAllText(file));
                    if (!license.IsExpired)
                        loaded[license.Product] = license;
                }
                catch (LicenseException) { }
                catch (XmlException) { }
                catch (FormatException) { }
            }
            return loaded;
        }

        /// <summary>
        /// Parses and verifies a licence text; throws LicenseException when it is no licence or
        /// its signature does not verify.
        /// </summary>
        public static License Verify(string licenseText)
        {
            if (string.IsNullOrEmpty(licenseText))
                throw new LicenseException("No licence text was given.");

            XmlDocument doc = new XmlDocument();
            doc.PreserveWhitespace = true;
            try
            {
                doc.LoadXml(licenseText.Trim());
            }
            catch (XmlException ex)
            {
                throw new LicenseException("The licence text is no XML.", ex);
            }
            License license = new License(doc.DocumentElement);

            XmlNodeList signatures = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signatures.Count != 1)
                throw new LicenseException("The licence is not signed.");

            RSA key = LoadKey();
            if (key == null)
                throw new LicenseException("The licence cannot be verified: this installation has no licence key.");

            SignedXml signedXml = new SignedXml(doc);
            signedXml.LoadXml((XmlElement)signatures[0]);
            if (!signedXml.CheckSignature(key))
                throw new LicenseException("The licence signature is not valid.");
            return license;
        }

        /// <summary>
        /// Verifies the text and, when it verifies, stores it as the licence of its product.
        /// </summary>
        public static void Install(string licenseText)
        {
            License license = Verify(licenseText);
            lock (locker)
            {
                string folder = Folder;
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, license.Product + ".lic"), licenseText.Trim());
                licenses = null;
            }
        }

        private static RSA LoadKey()
        {
            using (Stream stream = typeof(LicenseStore).Assembly.GetManifestResourceStream(KeyResourceName))
            {
                if (stream == null)
                    return null;
                using (StreamReader reader = new StreamReader(stream))
                {
                    RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
                    rsa.FromXmlString(reader.ReadToEnd());
                    return rsa;
                }
            }
        }
    }
}
