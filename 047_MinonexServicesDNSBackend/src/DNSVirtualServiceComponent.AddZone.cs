using System;
using System.Management;
using Minonex.Lib.WVH;
using Minonex.WVH;

namespace Minonex.Services.DNS.Backend
{
	public partial class DNSVirtualServiceComponent
	{
		/// <summary>
		/// Adds a primary zone to the DNS server (WMI MicrosoftDNS_Zone.CreateZone, as AddDNSRevZone
		/// does for reverse zones) and records it in the site's zone list. data holds ZoneName and,
		/// optionally, AdminEmail (the SOA contact, "user.domain" form); dsIntegrated asks for an
		/// Active Directory integrated zone. Returns 0 once the zone is made; a zone the site
		/// already has throws.
		/// </summary>
		private int AddZone(EDictionary data, bool dsIntegrated)
		{
			string zoneName = (string)data["ZoneName"];
			string adminEmail = data.ContainsKey("AdminEmail") && data["AdminEmail"] != null ? (string)data["AdminEmail"] : "";

			if (ZoneInConfig(zoneName) || ZoneExist(zoneName))
			{
				throw new DNSZoneExistsException(_(zoneName));
			}

			ManagementClass MgntCls;
			try
			{
				ManagementScope MS = ConnectToDNS();
				MgntCls = new ManagementClass(MS, new ManagementPath("\\root\\MicrosoftDNS:MicrosoftDNS_Zone"), new ObjectGetOptions());
			}
			catch (Exception e)
			{
				throw new DNSWMIException(e.Message);
			}

			object[] Args = new object[7];
			Args.SetValue(zoneName, 0);         // ZoneName
			Args.SetValue(0, 1);                // ZoneType: primary
			Args.SetValue(dsIntegrated, 2);     // DsIntegrated
			Args.SetValue("", 3);               // DataFileName: the server's default
			Args.SetValue(adminEmail, 5);       // AdminEmailName
			Args.SetValue(true, 6);

			try
			{
				MgntCls.InvokeMethod("CreateZone", Args);
			}
			catch (Exception e)
			{
				if (e.Message.StartsWith("Generic failure"))
				{
					throw new DNSAddZoneException(_("MSGID_DNS_1E4942AB"));
				}
				throw new DNSWMIException(e.Message);
			}

			AddToConfig(zoneName);
			config.UsedNumDNSZones++;
			ActionLog.Info(@_("MSGID_WVH_1845C8C2"), new string[] { zoneName });
			return 0;
		}
	}
}
