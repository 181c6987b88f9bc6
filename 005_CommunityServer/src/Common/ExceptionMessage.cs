/*
 * Lists argument-check failures, each with its message text in a Description attribute. Several
 * members repeat another's text, such as CannotBeNull and NullReferenceArgument, but each still
 * has its own enum value.
 */
using System.ComponentModel;

namespace CommunityServer.Common
{
    public enum ExceptionMessage
    {
        [Description("Cannot be null.")]
        CannotBeNull,
        [Description("Cannot be empty.")]
        CannotBeEmpty,
        [Description("Cannot be null or empty.")]
        CannotBeNullOrEmpty,
        [Description("Must be greater than zero.")]
        MustBeGreaterThanZero,
        [Description("Must be null.")]
        MustBeNull,
        // names the messages (020) use
        [Description("Cannot be null.")]
        NullReferenceArgument,
        /// <summary>
        /// Same text as MustBeGreaterThanZero, but a different value, so comparing the two members
        /// gives false.
        /// </summary>
        [Description("Must be greater than zero.")]
        PositiveNonZeroId,
        [Description("Must not be an empty Guid.")]
        InvalidGuid,
        [Description("The user id must be greater than zero.")]
        UserIdMustBeGreaterThanZero
    }
}
