/*
 * Search result set that adds no members; its XmlInclude attributes let XML serialization handle
 * IndexPost and ESIndexPost items.
 */
namespace CommunityServer.EnterpriseSearch.Components
{
    using System;
    using System.Xml.Serialization;

    using CommunityServer.Components;

    [Serializable]
    [XmlInclude(typeof(IndexPost))]
    [XmlInclude(typeof(ESIndexPost))]
    public class ESSearchResultSet : SearchResultSet
    {
        public ESSearchResultSet()
        {
        }
    }
}
