/*
 * Validates method arguments by throwing a standard argument exception when a check fails, and
 * returns normally otherwise. Each check comes in overloads: the one taking a raw message string
 * does the actual test, the one taking an ExceptionMessage value turns it into text through
 * GetDescription and forwards, and some take no message and forward a default ExceptionMessage.
 * The class is static and keeps no state.
 */
using System;
using System.Reflection;

namespace CommunityServer.Common
{
    public static class ArgumentHelper
    {
        #region AssertNull
        public static void AssertNull<T>(T paramValue, string paramName, ExceptionMessage message)
        {
            AssertNull<T>(paramValue, paramName, GetDescription(message));
        }

        /// <summary>
        /// Inverse of AssertNotNull: throws when a value is present. For a non-nullable value type
        /// T the comparison with null is never false, so any call throws. ArgumentException takes
        /// the message first and the parameter name second, the reverse of ArgumentNullException
        /// below.
        /// </summary>
        public static void AssertNull<T>(T paramValue, string paramName, string message)
        {
            if (paramValue != null)
                throw new ArgumentException(message, paramName);
        }
        #endregion

        #region AssertNotNull
        public static void AssertNotNull<T>(T paramValue, string paramName)
        {
            AssertNotNull<T>(paramValue, paramName, ExceptionMessage.CannotBeNull);
        }

        public static void AssertNotNull<T>(T paramValue, string paramName, ExceptionMessage message)
        {
            AssertNotNull<T>(paramValue, paramName, GetDescription(message));
        }

        /// <summary>
        /// For a non-nullable value type T the value is never null, so this never throws.
        /// </summary>
        public static void AssertNotNull<T>(T paramValue, string paramName, string message)
        {
            if (paramValue == null)
                throw new ArgumentNullException(paramName, message);
        }
        #endregion

        #region AssertNotNullOrEmpty
        public static void AssertNotNullOrEmpty(string paramValue, string paramName, ExceptionMessage message)
        {
            AssertNotNullOrEmpty(paramValue, paramName, GetDescription(message));
        }

        /// <summary>
        /// An empty string throws ArgumentNullException just like null, while a string of only
        /// spaces passes.
        /// </summary>
        public static void AssertNotNullOrEmpty(string paramValue, string paramName, string message)
        {
            if (string.IsNullOrEmpty(paramValue))
                throw new ArgumentNullException(paramName, message);
        }
        #endregion

        #region AssertGreaterThanZero
        public static void AssertGreaterThanZero(int paramValue, string paramName)
        {
            AssertGreaterThanZero(paramValue, paramName, ExceptionMessage.MustBeGreaterThanZero);
        }

        public static void AssertGreaterThanZero(int paramValue, string paramName, ExceptionMessage message)
        {
            AssertGreaterThanZero(paramValue, paramName, GetDescription(message));
        }

        /// <summary>
        /// Zero and every negative value throw; 1 is the smallest accepted value.
        /// </summary>
        public static void AssertGreaterThanZero(int paramValue, string paramName, string message)
        {
            if (paramValue < 1)
                throw new ArgumentOutOfRangeException(paramName, message);
        }
        #endregion

        #region AssertGuidNotEmpty
        public static void AssertGuidNotEmpty(Guid paramValue, string paramName, ExceptionMessage message)
        {
            AssertGuidNotEmpty(paramValue, paramName, GetDescription(message));
        }

        public static void AssertGuidNotEmpty(Guid paramValue, string paramName, string message)
        {
            if (paramValue == Guid.Empty)
                throw new ArgumentException(message, paramName);
        }
        #endregion

        /// <summary>
        /// Looks up the enum field named by message.ToString() and returns the Text of its
        /// DescriptionAttribute when exactly one such field carries exactly one attribute.
        /// Otherwise, for example with a value that matches no field or a field without the
        /// attribute, the enum's own text is returned, so some message always results.
        /// </summary>
        private static string GetDescription(ExceptionMessage message)
        {
            MemberInfo[] members = message.GetType().GetMember(message.ToString());
            if (members != null && members.Length == 1)
            {
                DescriptionAttribute[] descriptions = (DescriptionAttribute[])members[0].GetCustomAttributes(typeof(DescriptionAttribute), true);
                if (descriptions.Length == 1)
                    return descriptions[0].Text;
            }

            return message.ToString();
        }
    }
}
