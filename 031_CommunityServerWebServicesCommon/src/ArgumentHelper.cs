/*
 * Guard helpers that test an argument and throw a standard argument exception, carrying the
 * parameter name, when the test fails. Each check has two overloads: the ExceptionMessage one
 * turns the enum value into text through GetDescription and hands it to the string one, which does
 * the actual test. GetDescription reads the DescriptionAttribute on the enum member by reflection,
 * so the message text lives beside the enum values.
 */
using System;
using System.Collections;
using System.Reflection;

namespace CommunityServer.WebServices.Common
{
	internal static class ArgumentHelper
	{

		#region Null

		public static void AssertNull<T>(T paramValue, string paramName, ExceptionMessage message)
		{
			AssertNull<T>(paramValue, paramName, GetDescription(message));
		}

		public static void AssertNull<T>(T paramValue, string paramName, string message)
		{
			// Throws ArgumentException rather than ArgumentNullException, since here the failure
			// is a value being present.
			if (paramValue != null)
				throw new ArgumentException(message, paramName);
		}

		#endregion

		#region Not Null

		public static void AssertNotNull<T>(T paramValue, string paramName, ExceptionMessage message)
		{
			AssertNotNull<T>(paramValue, paramName, GetDescription(message));
		}

		public static void AssertNotNull<T>(T paramValue, string paramName, string message)
		{
			// The test goes through the generic parameter, so a non-nullable value type such as
			// int is never null and always passes.
			if (paramValue == null)
				throw new ArgumentNullException(paramName, message);
		}

		#endregion

		#region Not Null or Empty

		public static void AssertNotNullOrEmpty(String paramValue, string paramName, ExceptionMessage message)
		{
			AssertNotNullOrEmpty(paramValue, paramName, GetDescription(message));
		}

		public static void AssertNotNullOrEmpty(String paramValue, string paramName, string message)
		{
			// An empty string also raises ArgumentNullException, so callers cannot tell null from
			// empty by the exception type.
			if (String.IsNullOrEmpty(paramValue))
				throw new ArgumentNullException(paramName, message);
		}

		#endregion

		#region Greater Than 0

		public static void AssertGreaterThanZero(int paramValue, string paramName, ExceptionMessage message)
		{
			AssertGreaterThanZero(paramValue, paramName, GetDescription(message));
		}

		/// <summary>
		/// Valid range is 1 through int.MaxValue; every negative value throws as well.
		/// </summary>
		public static void AssertGreaterThanZero(int paramValue, string paramName, string message)
		{
			// remember that 0 is not greater than zero
			if (paramValue < 1)
				throw new ArgumentOutOfRangeException(paramName, message);
		}

		#endregion

		#region Equal to 0

		public static void AssertEqualToZero(int paramValue, string paramName, ExceptionMessage message)
		{
			AssertEqualToZero(paramValue, paramName, GetDescription(message));
		}

		public static void AssertEqualToZero(int paramValue, string paramName, string message)
		{
			if (paramValue != 0)
				throw new ArgumentOutOfRangeException(paramName, message);
		}

		#endregion

		#region Not Less than 0

		public static void AssertNotLessThanZero(int paramValue, string paramName, ExceptionMessage message)
		{
			AssertNotLessThanZero(paramValue, paramName, GetDescription(message));
		}

		public static void AssertNotLessThanZero(int paramValue, string paramName, string message)
		{
			// Zero passes here, unlike AssertGreaterThanZero; -1 throws.
			if (paramValue < 0)
				throw new ArgumentOutOfRangeException(paramName, message);
		}

 		#endregion

		#region Guid

		public static void AssertGuidNotEmpty(Guid paramValue, string paramName, ExceptionMessage message)
		{
			AssertGuidNotEmpty(paramValue, paramName, GetDescription(message));
		}

		public static void AssertGuidNotEmpty(Guid paramValue, string paramName, string message)
		{
			if (paramValue == Guid.Empty)
				throw new ArgumentException(message, paramName);
		}

		public static void AssertGuidEmpty(Guid paramValue, string paramName, ExceptionMessage message)
		{
			AssertGuidEmpty(paramValue, paramName, GetDescription(message));
		}

		public static void AssertGuidEmpty(Guid paramValue, string paramName, string message)
		{
			if (paramValue != Guid.Empty)
				throw new ArgumentException(message, paramName);
		}

		#endregion

		#region Arrays/Collections

		public static void AssertContainsItems(IList paramValue, string paramName, ExceptionMessage message)
		{
			AssertContainsItems(paramValue, paramName, GetDescription(message));
		}

		public static void AssertContainsItems(IList paramValue, string paramName, string message)
		{
			// A null list is not checked, so reading Count on it throws NullReferenceException
			// instead of an argument exception.
			if (paramValue.Count < 1)
				throw new ArgumentException(message, paramName);
		}

		#endregion

		#region Description

		/// <summary>
		/// Example: MustContainItems gives GetMember("MustContainItems"), one field whose attribute
		/// text is "Must contain items."; an undefined value such as (ExceptionMessage)42 has
		/// ToString "42", GetMember finds nothing, and "42" is returned.
		/// </summary>
		private static string GetDescription(ExceptionMessage message)
		{
			// get the members associated with the enum type provided
			MemberInfo[] members = message.GetType().GetMember(message.ToString());

			// at this time, we only care about enums that are a specific value since
			// [Flags] attributes are not supported with this design.
			if (members != null && members.Length == 1)
			{
				DescriptionAttribute[] descriptionAttributes = (DescriptionAttribute[])members[0].GetCustomAttributes(typeof(DescriptionAttribute), true);
				// Only a single matching attribute is used; none falls through to the enum name
				// below.
				if (descriptionAttributes.Length == 1)
				{
					return descriptionAttributes[0].Text;
				}
			}

			// if we're here than we can't find the description attribute, so we just
			// return the name of the enum itself.
			return message.ToString();
		}

		#endregion

	}

}
