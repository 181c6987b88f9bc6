using System;

namespace Minonex.WVH
{
	/// <summary>Key of a user's part of a site's service component (the user pages' backend target).</summary>
	[Serializable]
	public class VirtualServiceComponentUserKey
	{
		public int ID;

		public VirtualServiceComponentUserKey() { }
		public VirtualServiceComponentUserKey(int id) { ID = id; }
	}
}
