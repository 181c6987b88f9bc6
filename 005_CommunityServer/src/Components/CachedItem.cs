using System;

namespace CommunityServer.Components
{
	/// <summary>
	/// A cached object together with the time it was put into the cache, so readers can tell how
	/// old the copy is.
	/// </summary>
	[Serializable]
	public class CachedItem<T>
	{
		private readonly T item;
		private readonly DateTime created;

		public CachedItem(T item)
		{
			this.item = item;
			created = DateTime.Now;
		}

		public T Item
		{
			get { return item; }
		}

		public DateTime Created
		{
			get { return created; }
		}
	}
}
