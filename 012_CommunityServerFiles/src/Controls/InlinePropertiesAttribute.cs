using System;

namespace CommunityServer.Files.Controls
{
	/// <summary>
	/// Names the control's properties that are written inline as child elements of its markup
	/// (such as the actions of a form).
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public sealed class InlinePropertiesAttribute : Attribute
	{
		public InlinePropertiesAttribute(params string[] propertyNames)
		{
			PropertyNames = propertyNames;
		}

		public string[] PropertyNames { get; private set; }
	}
}
