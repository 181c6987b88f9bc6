/*
 * Holds one configurable setting of a spam rule as a serializable record: the owning rule's ID, a
 * key, a description, a default and a current value, and a maximum value length. The constructors
 * chain so that any overload without an explicit value starts Value equal to DefaultValue, and any
 * overload without a length keeps the length at 10.
 */
using System;
using Valbeto.DynamicConfiguration.Components;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;


namespace CommunityServer.Spam
{
	#region RuleSetting

	[Serializable]
	public class RuleSetting
	{
		private Guid _ruleID;
		private string _key;
		private string _description;
		private string _defaultValue;
		private string _value;
		/// <summary>
		/// Stays 10 unless a constructor or the setter gives another length; nothing in this class
		/// checks Value against it.
		/// </summary>
		private int _maxValueLength = 10;
		
		public RuleSetting()
		{
	
		}

		/// <summary>
		/// Chains to the five-argument form with defaultValue passed twice, so Value begins equal
		/// to DefaultValue.
		/// </summary>
		public RuleSetting(Guid ruleID, string key, string description, string defaultValue)
			: this(ruleID, key, description, defaultValue, defaultValue)
		{

		}

		public RuleSetting(Guid ruleID, string key, string description, string defaultValue, string value)
		{
			_ruleID = ruleID;
			_key = key;
			_description = description;
			_defaultValue = defaultValue;
			_value = value;
		}

		public RuleSetting(Guid ruleID, string key, string description, string defaultValue, int maxValueLength)
			: this(ruleID, key, description, defaultValue, defaultValue, maxValueLength)
		{
		
		}

		public RuleSetting(Guid ruleID, string key, string description, string defaultValue, string value, int maxValueLength)
		{
			_ruleID = ruleID;
			_key = key;
			_description = description;
			_defaultValue = defaultValue;
			_value = value;
			_maxValueLength = maxValueLength;
		}
		
		public Guid RuleID
		{
			get{ return _ruleID; }
			set{ _ruleID = value; }
		}
		
		public string Key
		{
			get{ return _key; }
			set{ _key = value; }
		}
		
		public string Description
		{
			get{ return _description; }
			set{ _description = value; }
		}
		
		public string DefaultValue
		{
			get{ return _defaultValue; }
			set{ _defaultValue = value; }
		}
		
		public string Value
		{
			get{ return _value; }
			set{ _value = value; }
		}
		
		public int MaxValueLength
		{
			get{ return _maxValueLength; }
			set{ _maxValueLength = value; }
		}
	}
	#endregion
}
