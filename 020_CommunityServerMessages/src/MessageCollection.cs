/*
 * Message list that also carries TotalCount, the number of matches across all pages, separate from
 * Count.
 */
using System;
using System.Collections.ObjectModel;
using CommunityServer.Components;

namespace CommunityServer.Messages
{
	[Serializable]
	public class MessageCollection : Collection<MessageBase>
	{
		private int _totalCount =0;

		public int TotalCount
		{
			get { return _totalCount; }
			set { _totalCount = value; }
		}
	}
}
