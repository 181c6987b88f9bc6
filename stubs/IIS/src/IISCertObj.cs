// Stands in for CERTOBJLib.IISCertObjClass (IIS's certobj.dll): exports a site's server certificate to a .pfx
// file and imports one into a site. Plain stand-in: there is no IIS certificate store here, so both calls
// fail as they do on a server without IIS.
using System.Runtime.InteropServices;

namespace CERTOBJLib
{
	public class IISCertObjClass
	{
		private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

		/// <summary>The IIS site, e.g. "w3svc/3".</summary>
		public string InstanceName { get; set; }
		public string ServerName { get; set; }

		public void Export(string fileName, string password, bool privateKey, bool certChain, bool removeCert)
		{
			throw new COMException("No IIS certificate store on this machine: cannot export the certificate of " + InstanceName + " on " + ServerName, REGDB_E_CLASSNOTREG);
		}

		public void Import(string fileName, string password, bool allowExport, bool overwriteExisting)
		{
			throw new COMException("No IIS certificate store on this machine: cannot import " + fileName + " into " + InstanceName + " on " + ServerName, REGDB_E_CLASSNOTREG);
		}
	}
}
