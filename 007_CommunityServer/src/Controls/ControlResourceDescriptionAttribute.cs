using System;
using System.ComponentModel;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// A designer description read from the site's language resources: the attribute names the
	/// resource (e.g. "QUERY_PROP_CATEGORYID"); the text is looked up when a designer asks for it.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public class ControlResourceDescriptionAttribute : DescriptionAttribute
	{
		private readonly string _resourceName;
		private bool _resolved;

		public ControlResourceDescriptionAttribute(string resourceName) : base(resourceName)
		{
			_resourceName = resourceName;
		}

		public string ResourceName
		{
			get { return _resourceName; }
		}

		public override string Description
		{
			get
			{
				if (!_resolved)
				{
					string text = null;
					try
					{
						text = ResourceManager.GetString(_resourceName);
					}
					catch (Exception)
					{
						// Outside a running site (designer) there are no language files: the name stands.
					}
					DescriptionValue = string.IsNullOrEmpty(text) ? _resourceName : text;
					_resolved = true;
				}
				return DescriptionValue;
			}
		}
	}
}
