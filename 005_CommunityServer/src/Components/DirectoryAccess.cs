/*
 * Result of a directory access attempt: success, or the kind of exception raised.
 */
using System;

namespace CommunityServer.Components
{
	public enum DirectoryAccess
	{
		Success = 0,
		SecurityException = 1,
		UnauthorizedAccessException = 2
	}
}
