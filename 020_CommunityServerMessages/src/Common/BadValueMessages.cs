namespace CommunityServer.Common
{
	/// <summary>
	/// Texts of the argument checks (ArgumentHelper) the messages make on the values they store.
	/// </summary>
	public static class BadValueMessages
	{
		public const string UserNotNull = "A user is required.";
		public const string StringNotNullNorEmpty = "Cannot be null or empty.";
		public const string IdCantBeLessOrEqualZero = "Must be greater than zero.";
	}
}
