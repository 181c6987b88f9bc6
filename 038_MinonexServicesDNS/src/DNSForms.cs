using System;
using System.Collections;
using Minonex.Lib.WVH;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;

namespace Minonex.Services.DNS
{
	// Forms the DNS pages name but that no file declared; written from their pages
	// (vsc_msdns_add_zone, msdns_add_reverse_zone, AddRevPointer), with the labels those pages and
	// the record form use for the same fields.

	/// <summary>
	/// A new zone of the site. When the site may only add subdomains, the user enters the name below the
	/// site's domain (ZoneName); otherwise the whole zone name.
	/// </summary>
	public class DNSZoneForm : FormTable
	{
		public string ZoneName = "";
		private bool allowSubdomainsOnly;

		public DNSZoneForm(bool allowSubdomainsOnly)
		{
			this.allowSubdomainsOnly = allowSubdomainsOnly;
		}

		protected override void OnInit(EventArgs e)
		{
			TextBoxRow zone = new TextBoxRow("Zone", _("MSGID_DNS_D8DA46A"), FormTableFlags.REQUIRED);
			if (allowSubdomainsOnly)
			{
				zone.ExtraRightColumnText = "&nbsp;<B>[." + ZoneName + "]</B>";
				zone.EncodeHtml = false;
			}
			Rows.Add(zone);
			base.OnInit(e);
		}

		public void LoadForm()
		{
			SortedList prop = new SortedList();
			prop["Zone"] = "";
			SetFormProperties(prop);
		}

		/// <summary>The zone to add: "ZoneName", lower case, below the site's domain when only subdomains are allowed.</summary>
		public EDictionary mapToZoneDict()
		{
			return mapToZoneDict(GetFormProperties());
		}

		public EDictionary mapToZoneDict(IDictionary prop)
		{
			string name = ((string)prop["Zone"]).Trim().TrimEnd('.');
			if (allowSubdomainsOnly && ZoneName != "")
				name = name + "." + ZoneName;
			EDictionary dict = new EDictionary();
			dict.Add("ZoneName", name.ToLower());
			return dict;
		}
	}

	/// <summary>A reverse zone the ISP adds ("Zone": the network part, with or without ".in-addr.arpa").</summary>
	public class DNSISPRevZoneForm : FormTable
	{
		protected override void OnInit(EventArgs e)
		{
			Rows.Add(new TextBoxRow("Zone", _("MSGID_DNS_D8DA46A"), FormTableFlags.REQUIRED));
			base.OnInit(e);
		}
	}

	/// <summary>
	/// A pointer record of a reverse zone: "IPAddr" is the host part of the address (the zone holds the
	/// network part), "Host" the name it points to.
	/// </summary>
	public class DNSPtrForm : FormTable
	{
		public String RecordType = "PTR";
		public String ZoneName = "";

		protected override void OnInit(EventArgs e)
		{
			TextBoxRow ip = new TextBoxRow("IPAddr", _("MSGID_DNS_324238AB"), FormTableFlags.REQUIRED);
			ip.ExtraRightColumnText = "&nbsp;<B>[." + ZoneName + "]</B>";
			ip.EncodeHtml = false;
			Rows.Add(ip);
			Rows.Add(new TextBoxRow("Host", _("MSGID_1035")));
			base.OnInit(e);
		}

		public void LoadForm()
		{
			SortedList prop = new SortedList();
			prop["IPAddr"] = "";
			prop["Host"] = "";
			SetFormProperties(prop);
		}

		public DNS_Type_Record mapToDNSRecord()
		{
			return mapToDNSRecord(GetFormProperties());
		}

		public DNS_Type_Record mapToDNSRecord(IDictionary prop)
		{
			DNS_PTR_Record info = new DNS_PTR_Record();
			info.Host = (String)prop["Host"];
			info.IPAddr = (String)prop["IPAddr"];
			return info;
		}
	}
}
