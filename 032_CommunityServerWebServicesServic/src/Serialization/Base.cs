namespace CommunityServer.WebServices.Serialization.Common
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Xml.Serialization;
    using CommunityServer.WebServices.Common;

    /// <summary>A link to a related REST resource.</summary>
    public class EndpointSerialized
    {
        public EndpointSerialized() { }

        public EndpointSerialized(string endpoint)
        {
            Endpoint = endpoint;
        }

        [XmlAttribute("endpoint")]
        public string Endpoint { get; set; }
    }

    /// <summary>Width and height of an image setting.</summary>
    public class Dimensions
    {
        public Dimensions() { }

        public Dimensions(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; set; }
        public int Height { get; set; }
    }

    /// <summary>A plain list answer.</summary>
    public class ListSerialized<T> : List<T>
    {
    }

    /// <summary>One page of a list answer, with the page asked for and the count of all items.</summary>
    public class PagedListSerialized<T>
    {
        public T[] Items { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public int TotalCount { get; set; }
    }

    /// <summary>
    /// Base of the records a REST path names by id or key: "blogs/12" names the blog by id, "blogs/news"
    /// by key; a query string ("pageindex=2;pagesize=10") names neither.
    /// </summary>
    public class ItemSerialized
    {
        public static bool HasId(List<string> queryOptions)
        {
            int id;
            return queryOptions != null && queryOptions.Count > 0 && int.TryParse(queryOptions[0], out id);
        }

        public static bool HasKey(List<string> queryOptions)
        {
            return queryOptions != null && queryOptions.Count > 0 && !HasId(queryOptions)
                && queryOptions[0].Length > 0 && queryOptions[0].IndexOf('=') < 0;
        }
    }

    /// <summary>A record named by its id, with the URL of its REST resource.</summary>
    public class InfoSerialized : ItemSerialized
    {
        public int Id { get; set; }
        public string Endpoint { get; set; }
    }

    /// <summary>
    /// A list query from the options of a REST path: every "name=value" pair (pairs joined by ';', as
    /// RequestHandler hands on the query string) sets the public property of that name, case ignored.
    /// Lists are comma separated. Paging defaults to the web services' page index and size.
    /// </summary>
    public class PagedQuerySerialized
    {
        private int _pageIndex = Utilities.DefaultPageIndex;
        private int _pageSize = Utilities.DefaultPageSize;

        public PagedQuerySerialized() { }

        public PagedQuerySerialized(List<string> queryOptions)
        {
            if (queryOptions == null)
                return;
            foreach (string option in queryOptions)
            {
                foreach (string pair in option.Split(';'))
                {
                    int equals = pair.IndexOf('=');
                    if (equals <= 0)
                        continue;
                    PropertyInfo property = GetType().GetProperty(pair.Substring(0, equals).Trim(), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (property != null && property.CanWrite)
                        property.SetValue(this, ConvertValue(pair.Substring(equals + 1).Trim(), property.PropertyType), null);
                }
            }
        }

        public int PageIndex
        {
            get { return _pageIndex; }
            set { _pageIndex = value; }
        }

        public int PageSize
        {
            get { return _pageSize; }
            set { _pageSize = value; }
        }

        /// <summary>The enum value named by a query option, or the given default when the option was not sent.</summary>
        protected static T ParseEnum<T>(string value, T defaultValue) where T : struct
        {
            return value == null ? defaultValue : (T)Enum.Parse(typeof(T), value, true);
        }

        private static object ConvertValue(string value, Type type)
        {
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
                return value.Length == 0 ? null : ConvertValue(value, underlying);
            if (type.IsArray)
            {
                string[] parts = value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Array array = Array.CreateInstance(type.GetElementType(), parts.Length);
                for (int i = 0; i < parts.Length; i++)
                    array.SetValue(ConvertValue(parts[i].Trim(), type.GetElementType()), i);
                return array;
            }
            if (type.IsEnum)
                return Enum.Parse(type, value, true);
            if (type == typeof(Guid))
                return new Guid(value);
            return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}

namespace CommunityServer.WebServices.Serialization.Common
{
    using System;
    using System.Collections.Generic;
    using CommunityServer.Components;

    /// <summary>
    /// A list query of sections (blogs, forums, groups, galleries) or of their posts: the ids, keys and
    /// groups to take, the sort, and the permission the caller must hold on each section.
    /// </summary>
    public class SectionQuerySerialized : PagedQuerySerialized
    {
        public SectionQuerySerialized(List<string> queryOptions) : base(queryOptions) { }

        public int[] Ids { get; set; }
        public string[] Keys { get; set; }
        public int[] GroupIds { get; set; }
        public bool? IsActive { get; set; }
        public string Name { get; set; }
        public SortOrder? SortOrder { get; set; }
        public string SortBy { get; set; }
        public string PermissionFilter { get; set; }

        public bool HasIds() { return Ids != null && Ids.Length > 0; }
        public bool HasKeys() { return Keys != null && Keys.Length > 0; }
        public bool HasGroupIds() { return GroupIds != null && GroupIds.Length > 0; }
        public bool HasSingleGroupId() { return GroupIds != null && GroupIds.Length == 1; }

        public SectionSortBy GetSectionSortBy()
        {
            return ParseEnum(SortBy, default(SectionSortBy));
        }

        public Permission? GetPermissionFilter()
        {
            return PermissionFilter == null ? (Permission?)null : ParseEnum(PermissionFilter, Permission.View);
        }
    }
}

namespace CommunityServer.WebServices.Serialization.Common
{
    using System;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>Reads the XML bodies of the REST services' PUT and POST requests.</summary>
    public static class Serializer
    {
        public static object ConvertToObject(Stream stream, Type objectType)
        {
            return new XmlSerializer(objectType).Deserialize(stream);
        }

        /// <summary>As ConvertToObject, but answers false when the body is not XML of that type.</summary>
        public static bool TryConvertToObject(Stream stream, Type objectType, out object result)
        {
            try
            {
                result = ConvertToObject(stream, objectType);
                return result != null;
            }
            catch (InvalidOperationException)
            {
                result = null;
                return false;
            }
        }
    }
}
