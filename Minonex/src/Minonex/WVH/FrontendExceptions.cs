using System;

namespace Minonex.WVH
{
	/// <summary>The panel met a state it should never be in (bad arguments in a page address, missing setup).</summary>
	[Serializable]
	public class InternalErrorException : Exception
	{
		public InternalErrorException(string message) : base(message) { }
		public InternalErrorException(string message, Exception inner) : base(message, inner) { }
	}

	/// <summary>No front-end plug-in is installed for a service component the panel shows.</summary>
	[Serializable]
	public class PluginMissingException : Exception
	{
		public PluginMissingException(string message) : base(message) { }
	}

	/// <summary>Sites with their services, as the engine lists them.</summary>
	[Serializable]
	public class SiteInfoList
	{
		public SiteInfo[] sites;
		/// <summary>The number of all sites the search matches (sites holds one page of them).</summary>
		public int totalCount;
	}
}
