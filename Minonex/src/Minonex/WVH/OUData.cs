using Minonex.Lib.WVH;

namespace Minonex.WVH
{
	/// <summary>
	/// The data every organisation unit (site or reseller) has: names, contact, and the
	/// suspend / services / control-panel-access flags.
	/// </summary>
	public class OUData
	{
		public OUKey OUID;
		/// <summary>The organisation unit above this one (a site's reseller, a reseller's parent).</summary>
		public OUKey ParentOUID;
		/// <summary>The resource manager role of the organisation unit.</summary>
		public int RoleID;
		public string Name;
		public string ShortName;
		public string DisplayName;
		public string ContactName;
		public string ContactEmail;
		public string ContactPhone;
		public bool IsSuspended;
		public bool EnableServices;
		public bool AdministrativeAccess;

		public OUData() {}

		/// <summary>
		/// Fills the fields from the &lt;property name="..."&gt; children of an EXML node whose
		/// names match a field (ignoring case); other properties are left out.
		/// </summary>
		public OUData(EXMLNode node)
		{
			EDictionary.EDictionary2Class(new EDictionary(node), this);
		}
	}

	public class SiteData : OUData
	{
		/// <summary>The login of the site's administrator (user@site).</summary>
		public string AdminUserName;

		public SiteData() {}
		public SiteData(EXMLNode node) : base(node) {}
	}

	public class ResellerData : OUData
	{
		public bool EnableSubResellers;
		/// <summary>The kind of organisation unit ("ISP" for the top one, which owns the resellers).</summary>
		public string Type;

		/// <summary>The reseller's record id (its OUID's).</summary>
		[System.Xml.Serialization.XmlIgnore] public int PKID { get { return OUID.ID; } }

		public ResellerData() {}
		public ResellerData(EXMLNode node) : base(node) {}
	}

	/// <summary>A site with the services it has.</summary>
	public class SiteInfo
	{
		public SiteData Site;
		public VirtualServiceInfo[] Services;

		public SiteInfo() {}
		public SiteInfo(SiteData site) { Site = site; }
		public SiteInfo(SiteData site, VirtualServiceInfo[] services) { Site = site; Services = services; }
	}

	/// <summary>A reseller with the services it may sell.</summary>
	public class ResellerInfo
	{
		public ResellerData Reseller;
		public ResellerServiceInfo[] Services;
	}

	/// <summary>What AddReseller takes: the reseller and the services it starts with.</summary>
	public class CreateResellerInfo
	{
		public ResellerData Reseller;
		public CreateResellerServiceInfo[] Services;
	}
}
