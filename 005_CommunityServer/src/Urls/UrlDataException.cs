using System;

namespace CommunityServer.Urls
{
	/// <summary>
	/// The site url configuration names a location type that cannot be used.
	/// </summary>
	[Serializable]
	public class UrlDataException : Exception
	{
		public UrlDataException(string message) : base(message)
		{
		}
	}
}
