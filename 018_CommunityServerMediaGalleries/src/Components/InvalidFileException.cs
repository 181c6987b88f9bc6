using System;

namespace CommunityServer.MediaGalleries.Components
{
	/// <summary>
	/// Thrown when a file uploaded does not have a valid type.
	/// </summary>
	public class InvalidFileException : Exception
	{
		/// <summary>
		/// InvalidFileException constructor
		/// </summary>
		public InvalidFileException() {}
	}
}
