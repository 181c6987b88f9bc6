/*
 * Validates DNS record and zone names and declares the serializable data shapes and plugin
 * configuration interfaces of the DNS service. Both validators return false with a message on the
 * first rule broken, or true with an empty message. The quota group, quota type and instance
 * identifiers held in constants are repeated as literal strings in the attributes on DNSVSCConfig,
 * so changing one means changing the other.
 */
using System;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;
using Minonex.CoreLib;
using System.Collections;

namespace Minonex.Services.DNS
{
	public class DNSGeneraicValidator {
		public static bool RecordNameValidate(string data, out string ErrorMessage)
		{
			string RegEximData = "[a-zA-Z0-9-]+";

			// Checked before the pattern because the character class itself accepts '-', so the
			// pattern alone would let a leading hyphen through.
			if(data.StartsWith("-")) {
				ErrorMessage = "Invalid character '-' at the begining";
				return false;
			}

			// Regex.Match is not anchored and returns only the first run of allowed characters;
			// comparing that run to the whole input rejects any stray character, e.g. "ab_c"
			// matches only "ab". An empty input passes, since a failed match also yields empty
			// text. A null input throws at StartsWith.
			System.Text.RegularExpressions.Match m = 
				System.Text.RegularExpressions.Regex.Match(data, RegEximData);
			string str = m.ToString();
			if (str != data) {
				ErrorMessage = "Input contains invalid characters";
				
				return false;
			}

			// Up to 63 characters pass; 64 or more are rejected.
			if(data.Length > 63) {
				ErrorMessage = "Input should be less than 63 characters";
				return false;			
			}

			ErrorMessage = "";
			return true;
		}

		public static bool ZoneNameValidate(string zonename, out string ErrorMessage)
		{
			if(null == zonename || "" == zonename) {
				ErrorMessage = "Empty zone name";
				return false;
			}
			// Each dot-separated label gets the same hyphen and character checks; empty labels, as
			// in "a..b" or a trailing dot, pass because an empty match equals the empty token.
			string[] tokens = zonename.Split(new char[] {'.'});
			foreach(string token in tokens) {
				string RegEximData = "[a-zA-Z0-9-]+";

				if(token.StartsWith("-")) {
					ErrorMessage = "Invalid character '-' at the begining";
					return false;
				}

				System.Text.RegularExpressions.Match m = 
					System.Text.RegularExpressions.Regex.Match(token, RegEximData);
				string str = m.ToString();
				if (str!=token) {
					ErrorMessage = "Input contains invalid characters";
				
					return false;
				}
				ErrorMessage = "";
			}
			// This limit applies to the whole zone name, not to each label.
			if(zonename.Length > 63) {
				ErrorMessage = "Input should be less than 63 characters";
				return false;			
			}

			ErrorMessage = "";
			return true;
		}
	}
	public class QuotaGroupID {
		public const string DNSService = "A053B184-325C-4f0b-9F45-0A3E095667CE";
	}
	public class QuotaTypeID {
		public const string NumDNSZones = "A82EFDB9-B9B2-4cd0-80CC-5B53C098B4C3";
	}
	[Serializable] public class DNSRecord
	{
		public string Host;
		public string Type;
		public string Data;
	}
	[Serializable] public class DNS_Type_Record
	{
		public string Host;
	}
	[Serializable] public class DNS_A_Record : DNS_Type_Record
	{
	   public string IPAddr;
	   public bool UpdateReverse;
	}
	[Serializable] public class DNS_CNAME_Record : DNS_Type_Record
	{
		public string Alias;
	}
	[Serializable] public class DNS_MX_Record : DNS_Type_Record
	{
		public string MailDomain;
		public int DeliveryPrecedence;
	}
	[Serializable] public class DNS_NS_Record : DNS_Type_Record
	{
		public string NameServerZone;
	}

	[Serializable] public class DNS_PTR_Record : DNS_Type_Record
	{
		public string IPAddr;
	}
	[Serializable] public class SOARecord : EDictionary
	{
		public int SerialNumber;
		public string AdminEmail;
		public long RefreshInterval;
		public long RetryInterval;
		public long ExpireInterval;
		public long MinimumTTL;
	}

	public interface DNSSCIConfig : IPluginConfig
	{
		[ParentModifiable]
		int ZoneType
		{
			get; set;
		}

		[ParentModifiable]
		int AllowUpdate
		{
			get;	set;
		}

	}

	public struct GUIDs
	{
		public const string Instance = "9A9F0D77-7ADC-405e-B673-69442084855B";
	}

	[QuotaGroupAttribute("A053B184-325C-4f0b-9F45-0A3E095667CE")]
	[InstanceQuotaAttribute("9A9F0D77-7ADC-405e-B673-69442084855B")]
	public interface DNSVSCConfig : IPluginConfig
	{
		[Quota("A82EFDB9-B9B2-4cd0-80CC-5B53C098B4C3")]
		[ParentModifiable]
		[Default(5)]
		int NumDNSZones
		{
			get; set;
		}

		[ParentModifiable]
		[Default(true)]
		[Export]
		bool AllowSubdomainsOnly
		{
			get;	set;
		}

		[SystemGenerated]
		[Default("")]
		string ParentDomain
		{
			get;	set;
		}

		[Default(false)]
		[ParentModifiable]
		bool AllowReverseZone
		{
			get;	set;
		}

		[SystemGenerated]
		ArrayList ZoneList
		{
			get;set;
		}

		[Default(1)]
		[SystemGenerated]
		int UsedNumDNSZones
		{
			get;	set;
		}

		[Default("")]
		string AutoCreatedZones
		{
			get;	set;
		}
	}
}
