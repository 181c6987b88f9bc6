using System;

namespace IMAILPlugin
{
	/// <summary>One address of a user's forward list (forward.ima).</summary>
	[Serializable]
	public class ForwardAddress
	{
		public string EmailAddress;

		public ForwardAddress(string emailAddress)
		{
			EmailAddress = emailAddress;
		}
	}

	/// <summary>One subscriber of a mailing list (a line of users.txt).</summary>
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

	/// <summary>One address of a distribution list (a line of its .lst file).</summary>
	[Serializable]
	public class DistributionListMember
	{
		public string DistributionListMemberAddress;

		public DistributionListMember(string address)
		{
			DistributionListMemberAddress = address;
		}
	}

	/// <summary>Another domain name that delivers to the domain.</summary>
	[Serializable]
	public class DomainAlias
	{
		public string DomainAliasName;

		public DomainAlias(string name)
		{
			DomainAliasName = name;
		}
	}

	/// <summary>Another name of a user of the domain (a value of the _aliases key).</summary>
	[Serializable]
	public class UserAlias
	{
		public string UserAliasName;

		public UserAlias(string name)
		{
			UserAliasName = name;
		}
	}

	/// <summary>An address, domain or IP the domain refuses mail from.</summary>
	[Serializable]
	public class SpamFilter
	{
		public string SpamFilterAddress;

		public SpamFilter(string name)
		{
			SpamFilterAddress = name;
		}
	}

	/// <summary>A mailing list of the domain.</summary>
	[Serializable]
	public class MailingList
	{
		public string MailingListName;

		public MailingList(string name)
		{
			MailingListName = name;
		}
	}

	/// <summary>A distribution list of the domain.</summary>
	[Serializable]
	public class DistributionList
	{
		public string DistributionListName;

		public DistributionList(string name)
		{
			DistributionListName = name;
		}
	}

	/// <summary>What a spam filter entry blocks, as GetSpamFilterType tells it from the address.</summary>
	public enum SpamFilterType
	{
		UnknownSpamFilter,
		IPSpamFilter,
		EmailSpamFilter,
		DomainSpamFilter
	}
}
