// Stands in for the native certificate component (COM class CertificateManager.CertManager): request keys, accepted
// certificates, the organisations they are registered to and the IIS sites they are assigned to are kept under
// HKLM\SOFTWARE\CertificateManager (Requests, Certificates, Sites) instead of the Windows certificate store and metabase.
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace CertificateManager
{
	public class CertManager
	{
		private const string Root = @"SOFTWARE\CertificateManager";

		/// <summary>A new key pair and the base64 PKCS#10 request (64-character lines) for the names (C="..";S="..";...;CN="..").</summary>
		public string GenerateRequest(string rdn)
		{
			RsaKeyPairGenerator generator = new RsaKeyPairGenerator();
			generator.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
			AsymmetricCipherKeyPair pair = generator.GenerateKeyPair();
			Pkcs10CertificationRequest request = new Pkcs10CertificationRequest("SHA1WITHRSA", new X509Name(Names(rdn)), pair.Public, null, pair.Private);
			using (RegistryKey requests = Registry.LocalMachine.CreateSubKey(Root + @"\Requests"))
				requests.SetValue(KeyHex(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(pair.Public).GetDerEncoded()),
					Convert.ToBase64String(PrivateKeyInfoFactory.CreatePrivateKeyInfo(pair.Private).GetDerEncoded()));
			string body = Convert.ToBase64String(request.GetDerEncoded());
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < body.Length; i += 64)
				sb.Append(body.Substring(i, Math.Min(64, body.Length - i))).Append('\n');
			return sb.ToString();
		}

		/// <summary>Takes the certificate a request was answered with (PEM or base64) into the server's certificates.</summary>
		public void AcceptCertificate(string certContents)
		{
			X509Certificate cert = Parse(certContents);
			string id = KeyHex(cert.CertificateStructure.SubjectPublicKeyInfo.GetDerEncoded());
			using (RegistryKey requests = Registry.LocalMachine.CreateSubKey(Root + @"\Requests"))
			{
				object key = requests.GetValue(id);
				if (key == null)
					throw new Exception("The certificate answers no request of this server.");
				using (RegistryKey c = Registry.LocalMachine.CreateSubKey(Root + @"\Certificates\" + id))
				{
					c.SetValue("Cert", Convert.ToBase64String(cert.GetEncoded()));
					c.SetValue("Key", key);
					c.SetValue("Organizations", new string[0], RegistryValueKind.MultiString);
				}
				requests.DeleteValue(id);
			}
		}

		/// <summary>Registers the accepted certificate of the file to the organisation.</summary>
		public void OrgRegisterCert(string organization, string certFilePath)
		{
			string id = KeyHex(Parse(File.ReadAllText(certFilePath)).CertificateStructure.SubjectPublicKeyInfo.GetDerEncoded());
			ArrayList orgs = Organizations(id);
			if (!orgs.Contains(organization))
				orgs.Add(organization);
			SetOrganizations(id, orgs);
		}

		public void OrgUnRegisterCert(string organization, byte[] keyId)
		{
			string id = Hex(keyId);
			ArrayList orgs = Organizations(id);
			orgs.Remove(organization);
			SetOrganizations(id, orgs);
		}

		/// <summary>The organisation gives the certificate up; the certificate goes when no organisation holds it.</summary>
		public void UnInstallCert(string organization, byte[] keyId)
		{
			OrgUnRegisterCert(organization, keyId);
			if (Organizations(Hex(keyId)).Count == 0)
				UnInstallCert(keyId);
		}

		public void UnInstallCert(byte[] keyId)
		{
			Registry.LocalMachine.DeleteSubKeyTree(Root + @"\Certificates\" + Hex(keyId), false);
		}

		/// <summary>The certificates registered to the organisation: key id (hex) to the certificate's details.</summary>
		public Hashtable EnumCerts(string organization)
		{
			Hashtable result = new Hashtable();
			foreach (string id in CertificateIds())
				if (Organizations(id).Contains(organization))
					result[id] = Info(id);
			return result;
		}

		/// <summary>Every certificate of the server: key id (hex) to the certificate's details.</summary>
		public Hashtable EnumCerts()
		{
			Hashtable result = new Hashtable();
			foreach (string id in CertificateIds())
				result[id] = Info(id);
			return result;
		}

		public Hashtable GetSiteCertInfo(int siteId)
		{
			using (RegistryKey sites = Registry.LocalMachine.CreateSubKey(Root + @"\Sites"))
			{
				string id = (string)sites.GetValue(siteId.ToString());
				if (id == null)
					throw new Exception("No certificate is assigned to site " + siteId + ".");
				return Info(id);
			}
		}

		public void AssignCertToSite(int siteId, byte[] keyId)
		{
			string id = Hex(keyId);
			Info(id);
			using (RegistryKey sites = Registry.LocalMachine.CreateSubKey(Root + @"\Sites"))
				sites.SetValue(siteId.ToString(), id);
		}

		public void RemoveCertFromSite(int siteId)
		{
			using (RegistryKey sites = Registry.LocalMachine.CreateSubKey(Root + @"\Sites"))
				sites.DeleteValue(siteId.ToString(), false);
		}

		/// <summary>Assigns the site the default certificate imported for it (named "Minonex Default Site Certificate_&lt;site&gt;_").</summary>
		public void AssignDefaultCertificate(int siteId)
		{
			string name = "Minonex Default Site Certificate_" + siteId + "_";
			foreach (string id in CertificateIds())
				using (RegistryKey c = Registry.LocalMachine.OpenSubKey(Root + @"\Certificates\" + id))
					if (name.Equals(c.GetValue("FriendlyName")))
					{
						AssignCertToSite(siteId, Bytes(id));
						return;
					}
			throw new Exception("No default certificate was imported for site " + siteId + ".");
		}

		/// <summary>Removes the default certificates made for the site (their common name is the site's name).</summary>
		public void DeleteDefaultCertificate(string siteName)
		{
			foreach (string id in CertificateIds())
			{
				Hashtable info = Info(id);
				bool isDefault;
				using (RegistryKey c = Registry.LocalMachine.OpenSubKey(Root + @"\Certificates\" + id))
					isDefault = c.GetValue("FriendlyName") != null;
				if (isDefault && siteName.Equals(info["CommonName"]))
					UnInstallCert(Bytes(id));
			}
		}

		private static string[] CertificateIds()
		{
			using (RegistryKey certs = Registry.LocalMachine.CreateSubKey(Root + @"\Certificates"))
				return certs.GetSubKeyNames();
		}

		private static ArrayList Organizations(string id)
		{
			using (RegistryKey c = Registry.LocalMachine.OpenSubKey(Root + @"\Certificates\" + id))
			{
				if (c == null)
					throw new Exception("No certificate has the key id " + id + ".");
				return new ArrayList((string[])c.GetValue("Organizations", new string[0]));
			}
		}

		private static void SetOrganizations(string id, ArrayList orgs)
		{
			using (RegistryKey c = Registry.LocalMachine.CreateSubKey(Root + @"\Certificates\" + id))
				c.SetValue("Organizations", (string[])orgs.ToArray(typeof(string)), RegistryValueKind.MultiString);
		}

		/// <summary>The details the SSL manager reads: names, issuer, validity (year, month, day, hour, minute, second) and key id.</summary>
		private static Hashtable Info(string id)
		{
			string der;
			using (RegistryKey c = Registry.LocalMachine.OpenSubKey(Root + @"\Certificates\" + id))
			{
				if (c == null)
					throw new Exception("No certificate has the key id " + id + ".");
				der = (string)c.GetValue("Cert");
			}
			X509Certificate cert = new X509CertificateParser().ReadCertificate(Convert.FromBase64String(der));
			Hashtable info = new Hashtable();
			info["Country"] = Value(cert.SubjectDN, X509Name.C);
			info["State"] = Value(cert.SubjectDN, X509Name.ST);
			info["Location"] = Value(cert.SubjectDN, X509Name.L);
			info["Email"] = Value(cert.SubjectDN, X509Name.E);
			info["Organization"] = Value(cert.SubjectDN, X509Name.O);
			info["OrgUnit"] = Value(cert.SubjectDN, X509Name.OU);
			info["CommonName"] = Value(cert.SubjectDN, X509Name.CN);
			info["Issuer"] = cert.IssuerDN.ToString();
			info["TimeNotBefore"] = Parts(cert.NotBefore);
			info["TimeNotAfter"] = Parts(cert.NotAfter);
			info["KeyId"] = Bytes(id);
			return info;
		}

		private static string Value(X509Name name, Org.BouncyCastle.Asn1.DerObjectIdentifier oid)
		{
			System.Collections.Generic.IList<string> values = name.GetValueList(oid);
			return values.Count > 0 ? values[0] : "";
		}

		private static int[] Parts(DateTime t)
		{
			return new int[] { t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second };
		}

		/// <summary>C="..";S="..";... as an X.500 name (C=..,ST=..,...); empty parts are left out.</summary>
		private static string Names(string rdn)
		{
			ArrayList parts = new ArrayList();
			foreach (string part in rdn.Split(';'))
			{
				int eq = part.IndexOf('=');
				string name = part.Substring(0, eq), value = part.Substring(eq + 1).Trim('"');
				if (value != "")
					parts.Add((name == "S" ? "ST" : name) + "=" + value.Replace(",", "\\,"));
			}
			return string.Join(",", (string[])parts.ToArray(typeof(string)));
		}

		private static X509Certificate Parse(string contents)
		{
			StringBuilder body = new StringBuilder();
			foreach (string line in contents.Split('\n'))
				if (!line.StartsWith("-----"))
					body.Append(line.Trim());
			return new X509CertificateParser().ReadCertificate(Convert.FromBase64String(body.ToString()));
		}

		/// <summary>A certificate's key id: the SHA-1 hash of its public key (hex).</summary>
		private static string KeyHex(byte[] publicKeyInfo)
		{
			using (SHA1 sha = SHA1.Create())
				return Hex(sha.ComputeHash(publicKeyInfo));
		}

		private static string Hex(byte[] bytes)
		{
			return BitConverter.ToString(bytes).Replace("-", "");
		}

		private static byte[] Bytes(string hex)
		{
			byte[] bytes = new byte[hex.Length / 2];
			for (int i = 0; i < bytes.Length; i++)
				bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
			return bytes;
		}
	}
}
