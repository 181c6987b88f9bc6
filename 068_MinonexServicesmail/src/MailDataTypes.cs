using System;
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;

namespace Minonex.Services.mail
{
	// The mail plug-in's configuration contracts and the items its back end (061) returns to the
	// front end; written from both sides' use of them (the front end's default data and rows, the
	// back end's Enable* switches and counters).

	/// <summary>Mail features of a domain; the site plan and the domain share them.</summary>
	public interface mailConfig : IPluginConfig
	{
		[ParentModifiable, Default(true)]	bool EnableWebAccess { get; set; }
		[ParentModifiable, Default(true)]	bool EnableForwards { get; set; }
		[ParentModifiable, Default(true)]	bool EnableAutoresponders { get; set; }
		[ParentModifiable, Default(false)]	bool EnableMailingLists { get; set; }
		[ParentModifiable, Default(false)]	bool EnableDomainAliases { get; set; }
		[ParentModifiable, Default(true)]	bool EnableDistributionLists { get; set; }
		[ParentModifiable, Default(true)]	bool EnableSpamFilters { get; set; }
		[ParentModifiable, Default(true)]	bool EnableUserAliases { get; set; }

		/// <summary>Set by the back end once the mail server has the domain.</summary>
		[SystemGenerated, Default(false)]	bool IsMailProvisioned { get; set; }
	}

	/// <summary>The domain's (virtual service component's) mail configuration.</summary>
	public interface mailVSCConfig : mailConfig, IPluginConfig
	{
		/// <summary>Mailboxes the back end has made for the domain.</summary>
		[SystemGenerated, Default(0)]		int CurrentUsersCount { get; set; }
	}

	/// <summary>A mailbox user's own switches, bounded by the domain's.</summary>
	public interface mailVSCUConfig : IPluginConfig
	{
		[UserModifiable, Default(true)]		bool UserEnableWebAccess { get; set; }
		[UserModifiable, Default(true)]		bool UserEnableForwards { get; set; }
		[UserModifiable, Default(true)]		bool UserEnableAutoresponders { get; set; }
	}

	[Serializable]
	public class DomainAlias
	{
		public string DomainAliasName;
		public DomainAlias(string name) { DomainAliasName = name; }
	}

	[Serializable]
	public class DistributionList
	{
		public string DistributionListName;
		public DistributionList(string name) { DistributionListName = name; }
	}

	[Serializable]
	public class DistributionListMember
	{
		public string DistributionListMemberAddress;
		public DistributionListMember(string address) { DistributionListMemberAddress = address; }
	}

	[Serializable]
	public class MailingList
	{
		public string MailingListName;
		public MailingList(string name) { MailingListName = name; }
	}

	[Serializable]
	public class MailingListMember
	{
		public string MailingListMemberName;
		public string MailingListMemberEmail;

		public MailingListMember(string name, string email)
		{
			MailingListMemberName = name;
			MailingListMemberEmail = email;
		}
	}

	[Serializable]
	public class SpamFilter
	{
		public string SpamFilterAddress;
		public SpamFilter(string address) { SpamFilterAddress = address; }
	}

	[Serializable]
	public class UserAlias
	{
		public string UserAliasName;
		public UserAlias(string name) { UserAliasName = name; }
	}

	[Serializable]
	public class ForwardAddress
	{
		public string EmailAddress;
		public ForwardAddress(string address) { EmailAddress = address; }
	}

	/// <summary>A mailbox's automatic reply: on/off, subject and text.</summary>
	[Serializable]
	public class AutoResponder
	{
		public bool bAutoResponder;
		public string AutoResponderSubject;
		public string AutoResponderMessage;
	}
}

namespace Minonex.Services.mail
{
	/// <summary>
	/// Checks of names users type on the mail pages (the mail counterpart of the DNS plug-in's
	/// DNSGeneraicValidator); named by the user alias page (Service.cs), declared nowhere.
	/// </summary>
	public class MailGeneraicValidator
	{
		/// <summary>
		/// A user alias is the part before the '@': letters, digits, '.', '-' and '_', not starting
		/// with '.' or '-', at most 64 characters.
		/// </summary>
		public static bool UserAliasNameValidate(string data, ref string ErrorMessage)
		{
			if (data == null || data.Trim() == "")
			{
				ErrorMessage = "Empty user alias";
				return false;
			}
			if (data.StartsWith("-") || data.StartsWith("."))
			{
				ErrorMessage = "Invalid character at the begining";
				return false;
			}
			if (System.Text.RegularExpressions.Regex.Match(data, "[a-zA-Z0-9._-]+").ToString() != data)
			{
				ErrorMessage = "Input contains invalid characters";
				return false;
			}
			if (data.Length > 64)
			{
				ErrorMessage = "Input should be at most 64 characters";
				return false;
			}
			ErrorMessage = "";
			return true;
		}
	}
}
