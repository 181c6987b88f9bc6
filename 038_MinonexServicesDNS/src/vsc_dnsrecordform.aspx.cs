/*
 * Builds an edit form whose rows depend on RecordType (A, CNAME, MX or NS), fills it with defaults
 * or from an existing record, and turns the posted values back into a typed record. OnInit adds
 * the rows, so RecordType, ZoneName and allowReverse must be set before the control initializes.
 * LoadForm, mapFromDNSRecord and mapToDNSRecord use the same property keys as the row names. Host
 * names are edited relative to the zone, and the zone is shown as fixed text beside the input.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib;
using Minonex.Lib.WVH;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.UI;
using Minonex.CP.Lib;

namespace Minonex.Services.DNS
{    
	public class DNSRecordForm : FormTable
	{
		/// <summary>
		/// When true, A records get an extra check box for updating the reverse entry, and the
		/// parameterless LoadForm checks it by default.
		/// </summary>
		public bool allowReverse;

		/// <summary>
		/// Chooses which rows OnInit adds and which record mapToDNSRecord builds. Any value other
		/// than the four handled ones gives an empty form and a plain DNS_Type_Record.
		/// </summary>
		public String RecordType = "A";

		public String ZoneName = "";

		protected override void OnInit(EventArgs e)
		{
			if(RecordType.Equals("A"))
			{
				TextBoxRow host_name = new TextBoxRow("Host", _("MSGID_1035"));
				host_name.ExtraRightColumnText = "&nbsp;<B>[." + ZoneName + "]</B>";
				host_name.EncodeHtml = false;
				this.Rows.Add(host_name);
				this.Rows.Add(new IPRow("IPAddr", _("MSGID_DNS_324238AB"), FormTableFlags.REQUIRED));
				if(allowReverse)
				{
			        this.Rows.Add(new CheckBoxRow("UpdateReverse", _("MSGID_DNS_3195ED3B"), Globals.LoginLevelData["IconPath"].ToString()));
				}

			}  

			if(RecordType.Equals("CNAME"))
			{
				TextBoxRow host_name = new TextBoxRow("Host", _("MSGID_DNS_3012F650"));
				host_name.ExtraRightColumnText = "&nbsp;<B>[." + ZoneName + "]</B>";
				host_name.EncodeHtml = false;
				this.Rows.Add(host_name);
				this.Rows.Add(new FQDNRow("Alias", _("MSGID_DNS_12962085"), FormTableFlags.REQUIRED));
			}

			if(RecordType.Equals("MX"))
			{
				TextBoxRow host_name = new TextBoxRow("Host", _("MSGID_DNS_F22C47F"));
				host_name.ExtraRightColumnText = "&nbsp;<B>[." + ZoneName + "]</B>";
				host_name.EncodeHtml = false;
				this.Rows.Add(host_name);
				this.Rows.Add(new FQDNRow("MailDomain", _("MSGID_DNS_12E726EF"), FormTableFlags.REQUIRED));
				// MX preference is limited to 0 through 65535, the range of the 16-bit preference
				// field in DNS.
				RangeNumericRow nm = new RangeNumericRow("DeliveryPrecedence", _("MSGID_DNS_A1BAE05"), 0, 65535,FormTableFlags.REQUIRED);
				this.Rows.Add(nm);
			}
			if(RecordType.Equals("NS"))
			{
				TextBoxRow host_name= new TextBoxRow("Host", _("MSGID_DNS_32F1C692"));
                                host_name.ExtraRightColumnText = "&nbsp;<B>[." + ZoneName + "]</B>";
                                host_name.EncodeHtml = false;
                                this.Rows.Add(host_name);
				this.Rows.Add(new FQDNRow("NameServerZone", _("MSGID_DNS_1BC4C903"), FormTableFlags.REQUIRED));
			}
		}

		public void LoadForm()
		{
			System.Collections.SortedList prop = new System.Collections.SortedList();

			// Every type starts with an empty Host. NS gets no other key, and MX gets no
			// MailDomain entry.
			prop["Host"] = "";

			if(RecordType.Equals("A"))
			{
				prop["IPAddr"] = "";
				if(allowReverse)
				{
					prop["UpdateReverse"] = true;
				}
			}
			else if(RecordType.Equals("CNAME"))
			{
				prop["Alias"] = "";
			}

			else if(RecordType.Equals("MX"))
			{
				// New MX records start with preference 10.
				prop["DeliveryPrecedence"] = 10;
			}

			this.SetFormProperties(prop);
		}

		public void LoadForm(DNS_Type_Record info)
		{
			System.Collections.SortedList prop;

			// Picks the mapping overload by runtime type. A record of any other type loads an
			// empty property list.
			if(info is DNS_A_Record)
			{
				prop = this.mapFromDNSRecord((DNS_A_Record) info);
			}
			else if(info is DNS_CNAME_Record)
			{
				prop = this.mapFromDNSRecord((DNS_CNAME_Record) info);
			}
			else if(info is DNS_MX_Record)
			{
				prop = this.mapFromDNSRecord((DNS_MX_Record) info);
			}
			else if(info is DNS_NS_Record)
			{
				prop = this.mapFromDNSRecord((DNS_NS_Record) info);
			}
			else
				prop = new System.Collections.SortedList();

			this.SetFormProperties(prop);
		}
		
		public System.Collections.SortedList mapFromDNSRecord(DNS_A_Record info)
		{
			System.Collections.SortedList prop = new System.Collections.SortedList();

			prop["Host"] = this.TrimHostName(info.Host, ZoneName);
			prop["IPAddr"] = info.IPAddr;
			// The key is added only when UpdateReverse is true, so a false value leaves it out of
			// the list.
			if(info.UpdateReverse)
			{
				prop["UpdateReverse"] = info.UpdateReverse;
			}
			return prop;
		}
        

		public System.Collections.SortedList mapFromDNSRecord(DNS_CNAME_Record info)
		{
			System.Collections.SortedList prop = new System.Collections.SortedList();

			prop["Host"] = this.TrimHostName(info.Host, ZoneName);
			prop["Alias"] = info.Alias;
			
			return prop;
		}

		public System.Collections.SortedList mapFromDNSRecord(DNS_MX_Record info)
		{
			System.Collections.SortedList prop = new System.Collections.SortedList();

			prop["Host"] = this.TrimHostName(info.Host, ZoneName);
			prop["MailDomain"] = info.MailDomain;
			prop["DeliveryPrecedence"] = info.DeliveryPrecedence;
			
			return prop;
		}

		public System.Collections.SortedList mapFromDNSRecord(DNS_NS_Record info)
		{
			System.Collections.SortedList prop = new System.Collections.SortedList();

			prop["Host"] = this.TrimHostName(info.Host, ZoneName);
			prop["NameServerZone"] = info.NameServerZone;
			
			return prop;
		}

		public DNS_Type_Record mapToDNSRecord()
		{
			System.Collections.IDictionary prop = this.GetFormProperties();
			return this.mapToDNSRecord(prop);
		}

		/// <summary>
		/// Reads values by the same keys the rows were created with. Host is returned as entered,
		/// without the zone suffix that TrimHostName removed. A missing MX precedence becomes 0
		/// through Convert.ToInt32(null).
		/// </summary>
		public DNS_Type_Record mapToDNSRecord(System.Collections.IDictionary prop)
		{
			if(RecordType.Equals("A"))
			{
				DNS_A_Record info = new DNS_A_Record();
				info.Host = (String)prop["Host"];
				info.IPAddr = (String)prop["IPAddr"];
				// UpdateReverse is read only if present, since the check box exists only when
				// allowReverse was set.
				if(prop.Contains("UpdateReverse"))
				{
					info.UpdateReverse = (Boolean)prop["UpdateReverse"];
				}
			
				return info;
			}
			else if(RecordType.Equals("CNAME"))
			{
				DNS_CNAME_Record info = new DNS_CNAME_Record();
				info.Host = (String)prop["Host"];
				info.Alias = (String)prop["Alias"];
			
				return info;
			}
			else if(RecordType.Equals("MX"))
			{
				DNS_MX_Record info = new DNS_MX_Record();
				info.Host = (String)prop["Host"];
				info.MailDomain = (String)prop["MailDomain"];
				info.DeliveryPrecedence = Convert.ToInt32(prop["DeliveryPrecedence"]);
			
				return info;
			}
			else if(RecordType.Equals("NS"))
			{
				DNS_NS_Record info = new DNS_NS_Record();
				info.Host = (String)prop["Host"];
				info.NameServerZone = (String)prop["NameServerZone"];
			
				return info;
			}
			
			return new DNS_Type_Record();
		}

		private String TrimHostName(String Host, String ZoneName)
		{
			if(Host.EndsWith(ZoneName))
			{
				Host = Host.Remove(Host.Length - ZoneName.Length, ZoneName.Length);
				if(Host.EndsWith("."))
				Host = Host.Remove(Host.Length-1, 1); 
				return Host.ToLower();
			}
			else
				return Host.ToLower();
			
		}

	}
}
