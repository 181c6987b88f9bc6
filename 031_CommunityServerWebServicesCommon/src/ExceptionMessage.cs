using System;

namespace CommunityServer.WebServices.Common
{
	/// <summary>
	/// Standard argument-error texts. ArgumentHelper reads each Description through reflection, so
	/// a value without one falls back to its enum name.
	/// </summary>
	internal enum ExceptionMessage
	{
		[Description("Cannot be null.")]
		CannotBeNull,
		[Description("Cannot be empty.")]
		CannotBeEmpty,
		[Description("Cannot be null or empty.")]
		CannotBeNullOrEmpty,
		[Description("Cannot be less than zero.")]
		CannotBeLessThanZero,
		[Description("Must be greater than zero.")]
		MustBeGreaterThanZero,
		[Description("Must be null.")]
		MustBeNull,
		[Description("Must be equal to zero.")]
		MustBeEqualToZero,
		[Description("Must be empty.")]
		MustBeEmpty,
		[Description("Must contain items.")]
		MustContainItems
	}

	/// <summary>
	/// This type applies descriptions to values of the
	/// <see cref="ExceptionMessage"/> type. This allows the
	/// global exception message enum to be self-documenting.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal sealed class DescriptionAttribute : Attribute
	{
		private string _text;

		public string Text
		{
			get { return this._text; }
		}

		public DescriptionAttribute(string text)
		{
			this._text = text;
		}
	}

}
