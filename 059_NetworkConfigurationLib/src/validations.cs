/*
 * Checks the input used for network settings: dotted IPv4 addresses, host names, login names and
 * passwords. It does this by splitting strings and matching regular expressions. CheckNetInterface
 * asks WMI whether an address belongs to a local adapter that is enabled and not using DHCP. The
 * methods keep no shared state.
 */
using System;

using System.Management;

using System.Security.Permissions;
using System.Text.RegularExpressions;

using System.Collections;

namespace NetworkConfigurationLib
{
	/// <summary>
	/// Class for validation of IP, Domain names, username, password
	/// </summary>
	public class validations
	{

		public bool isValidIPAddress( string ipaddress )
		{
			string[] ipdot		= ipaddress.Split( '.' );
			Int16 intIpAddress	= 0;

			// Exactly four dot-separated parts are needed, so "1.2.3" and "1.2.3.4.5" both fail.
			if( ipdot.Length < 4 )
				return false;
			if( ipdot.Length == 4 )
			{
				Int32 intTemp;
				foreach( String ipPart in ipdot )
				{
					try
					{
						// A part that is not a number, such as the empty part in "1..2.3", throws
						// and is flagged -1.
						intTemp = Convert.ToInt32( ipPart );
					}
					catch ( Exception )
					{
						intIpAddress = -1;
						break;
					}
					if( intTemp < 0 || intTemp > 255 )
					{
						intIpAddress = 1;
						break;
					}
				}

				// Zero means every part parsed and fell within 0 to 255.
				if( intIpAddress == 0 )
					return true;
				else
					return false;
			}
			else
				return false;
		}

		public bool isValidFQDN( string fqdn )
		{
			if (fqdn == "")
				return false;
			int fqdnLength = fqdn.Length;

			if( fqdnLength > 63 )
				return false; //exceeds max permissible limit

			if( fqdn.EndsWith( "." ) )
				return false;

			string[] fqdnArr = fqdn.Split('.');
			if( fqdnArr.Length < 2 )
				return false; //must have more than 1 parts (separated by dot)

			string pattern = @"[a-zA-Z0-9-]+";

			int count=0;

			foreach( String fqdnElem in fqdnArr )
			{
			  	// Labels may not start with a hyphen, and an empty label as in "a..b" is rejected.
			  	if(fqdnElem.StartsWith("-")) return false;

				if (fqdnElem.Length==0 && count<(fqdnArr.Length-1)) return false;

				// Regex.Match returns only the first run of allowed characters, so the label
				// passes only if that run is the whole label; "ab_c" yields "ab" and fails.
				Match match = Regex.Match( fqdnElem, pattern );
				string tempStr = match.ToString();

				if( tempStr != fqdnElem )
					return false;
				count++;

			}


			return true;
		}

		public bool CheckNetInterface( string ip )
		{
			ManagementScope  scope = new ManagementScope("\\\\Localhost\\root\\cimv2");

			ManagementObjectSearcher objSearcher = new ManagementObjectSearcher
				(scope, new ObjectQuery("select * from Win32_NetworkAdapterConfiguration where IPEnabled=true and DHCPEnabled=false"));

			ManagementObjectCollection moc = objSearcher.Get();

			foreach(ManagementObject mc in moc)
			{
				try
				{
					// An adapter whose properties can't be cast ends the search with false instead
					// of moving on to the next adapter.
					ArrayList rgIPs =new ArrayList (( string[] )mc[ "IPAddress" ]);
					ArrayList addrMask = new ArrayList((string[])mc["IPSubnet"]);
					if(rgIPs.IndexOf(ip)!=-1){
						return true;
					}
				}
				catch
				{
					return false;
				}
			}

			return false;
		}




		public bool isValidateUsername( string ISPLogin )
		{
			int intLoginLength = ISPLogin.Length;
			if (intLoginLength > 15)
			{
				return false;
			}
			if (ISPLogin.StartsWith("."))
			{
				return false;
			}
			// Same whole-string test as for host names: the first matching run must equal the
			// entire login.
			string pattern = @"[a-zA-Z0-9-_.]+";

			Match match = Regex.Match( ISPLogin, pattern );
			string tempStr = match.ToString();

			if( tempStr != ISPLogin )
				return false;


			return true;
		}
		public bool isValidatePassword( string ISPPassword )
		{
			// Trim makes an all-whitespace password such as "   " count as empty.
			if (ISPPassword.Trim().Length == 0)
			{
				return false;
			}
			return true;
		}
	}
}
