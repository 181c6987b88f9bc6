namespace CommunityServer.EnterpriseSearch.Components
{
    using System;

    using CommunityServer.Components;

    /// <summary>
    /// A search hit read back from the index.
    /// </summary>
    [Serializable]
    public class ESIndexPost : IndexPost
    {
        private int _esId;

        /// <summary>
        /// The document's number in the index, by which posts like it are found; it changes when
        /// the index is optimized.
        /// </summary>
        public int ESId
        {
            get { return _esId; }
            set { _esId = value; }
        }
    }
}
