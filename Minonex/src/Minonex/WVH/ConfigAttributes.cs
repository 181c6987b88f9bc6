using System;

namespace Minonex.WVH
{
	/// <summary>Default value of a service configuration property (IPluginConfig interfaces).</summary>
	public class DefaultAttribute : Attribute
	{
		private object value;
		public DefaultAttribute(object value) { this.value = value; }
		public object Value { get { return value; } }
	}

	/// <summary>The parent level (ISP/reseller) may change the property for the levels below.</summary>
	public class ParentModifiableAttribute : Attribute { }

	/// <summary>The property is filled by the system, not entered by users.</summary>
	public class SystemGeneratedAttribute : Attribute { }

	/// <summary>The property may be changed at any level, the organization included.</summary>
	public class OUModifiableAttribute : Attribute { }

	/// <summary>The property may be changed by the user it belongs to.</summary>
	public class UserModifiableAttribute : Attribute { }

	/// <summary>An empty value is accepted for the property.</summary>
	public class OptionalAttribute : Attribute { }

	/// <summary>Text that describes the property.</summary>
	public class DescriptionAttribute : Attribute
	{
		private string description;
		public DescriptionAttribute(string description) { this.description = description; }
		public string Description { get { return description; } }
	}

	/// <summary>The quota group (a GUID string) a configuration's quotas belong to.</summary>
	[AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class)]
	public class QuotaGroupAttribute : Attribute
	{
		private string groupID;
		public QuotaGroupAttribute(string groupID) { this.groupID = groupID; }
		public string GroupID { get { return groupID; } }
	}

	/// <summary>The quota (a GUID string) that counts the instances of a configuration.</summary>
	[AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class)]
	public class InstanceQuotaAttribute : Attribute
	{
		private string quotaID;
		public InstanceQuotaAttribute(string quotaID) { this.quotaID = quotaID; }
		public string QuotaID { get { return quotaID; } }
	}

	/// <summary>Marks a property as the limit of a quota (GUID string), optionally naming its quota group.</summary>
	public class QuotaAttribute : Attribute
	{
		private string quotaID;
		private string groupID;
		public QuotaAttribute(string quotaID) : this(quotaID, null) { }
		public QuotaAttribute(string quotaID, string groupID) { this.quotaID = quotaID; this.groupID = groupID; }
		public string QuotaID { get { return quotaID; } }
		public string GroupID { get { return groupID; } }
	}

	/// <summary>Lower bound of a property: a number, or the name of the property whose value is the bound.</summary>
	public class MinLimitAttribute : Attribute
	{
		private object limit;
		public MinLimitAttribute(object limit) { this.limit = limit; }
		public object Limit { get { return limit; } }
	}
}
