/*
 * A serializable list of conversations that also carries TotalCount. TotalCount is set
 * independently of the items, so it need not equal Count.
 */
using System;
using System.Collections.ObjectModel;

namespace CommunityServer.Messages
{
    /// <summary>
    /// Collection of Conversation objects
    /// </summary>
    [Serializable]
    public class ConversationCollection : Collection<Conversation>
    {
        private int _totalCount;

        public int TotalCount
        {
            get { return _totalCount; }
            set { this._totalCount = value; }
        }
    }
}
