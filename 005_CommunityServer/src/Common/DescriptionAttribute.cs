using System;

namespace CommunityServer.Common
{
	/// <summary>
	/// DescriptionAttribute can be attached to any Type member (classes, 
	/// properties, methods, enums, etc).
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public sealed class DescriptionAttribute : Attribute
	{
		/// <summary>
		/// Stores descriptive text that is read back through reflection. The value is set once in
		/// the constructor and never changes afterwards.
		/// </summary>
		private string _text;

		/// <summary>
		/// Returns text stored in this object instance for display.
		/// Assuming that object_to_retrieve_text_from is a reference
		/// to the object that has one or more Attributes attached,
		/// one can find the custom text attribute by calling:
		/// (DescriptiveAttribute)
		///		Attribute.GetCustomAttribute(
		///			DescriptionAttribute, 
		///			object_to_retrieve_text_from);
		/// </summary>
		public string Text
		{
			get
			{	
				return _text;
			}
		}

		/// <summary>
		/// Stores text for display.
		/// </summary>
		/// <param name="text">Text to display</param>
		public DescriptionAttribute(string text)
		{
			_text = text;
		}
	}
}
