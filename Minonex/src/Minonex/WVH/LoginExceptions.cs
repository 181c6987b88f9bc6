using System;

namespace Minonex.WVH
{
	/// <summary>No account of that name may use the forgotten-password help (none, or the provider's own).</summary>
	[Serializable]
	public class UserDoesNotExistException : SDPException
	{
		public UserDoesNotExistException(string userName, Exception inner) : base(inner, "The user {0} does not exist.", "", userName) {}
	}

	/// <summary>The account has no secret question and answer, so its password cannot be retrieved.</summary>
	[Serializable]
	public class SecretQuestionAnswerNotSetException : SDPException
	{
		public SecretQuestionAnswerNotSetException(string userName, Exception inner)
			: base(inner, "No secret question and answer are set for the user {0}.", "", userName) {}
	}

	/// <summary>The account used up the password retrievals its organisation's settings allow.</summary>
	[Serializable]
	public class PasswordRetrievalThresholdReachedException : SDPException
	{
		public PasswordRetrievalThresholdReachedException(string userName, Exception inner)
			: base(inner, "The user {0} has reached the allowed number of password retrieval attempts.", "", userName) {}
	}

	/// <summary>A user name is too long or starts with a dot.</summary>
	[Serializable]
	public class ValidationUsernameException : SDPException
	{
		public ValidationUsernameException() : base("The user name is too long or starts with a dot.", "") {}
	}

	/// <summary>The current password given to change one's own password is not the account's password.</summary>
	[Serializable]
	public class InvalidOldPasswordException : SDPException
	{
		public InvalidOldPasswordException() : base("The old password is not correct.", "") {}
	}
}
