using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Valbeto.CommunityServer.MetadataExtractor.Lang;

namespace Valbeto.CommunityServer.MetadataExtractor
{
    /// <summary>
    /// The values of one kind of metadata (EXIF, JPEG frame, ...) by tag number, in the order
    /// they were read.
    /// </summary>
    [Serializable]
    public abstract class Directory
    {
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();
        private readonly List<Tag> tags = new List<Tag>();

        /// <summary>Name of this kind of directory, e.g. "Exif".</summary>
        public abstract string GetName();

        /// <summary>Names of the known tags by number.</summary>
        protected abstract Hashtable GetTagNameMap();

        public bool ContainsTag(int tagType) { return values.ContainsKey(tagType); }

        public int GetTagCount() { return tags.Count; }

        public IEnumerator GetTagIterator() { return tags.GetEnumerator(); }

        /// <summary>Sets the value of a tag (replacing an earlier one).</summary>
        public void SetObject(int tagType, object value)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            if (!values.ContainsKey(tagType))
                tags.Add(new Tag(tagType, this));
            values[tagType] = value;
        }

        /// <summary>The value of a tag; null if the directory has none.</summary>
        public object GetObject(int tagType)
        {
            object value;
            return values.TryGetValue(tagType, out value) ? value : null;
        }

        public string GetString(int tagType)
        {
            object value = GetObject(tagType);
            return value == null ? null : FormatValue(value);
        }

        public string GetTagName(int tagType)
        {
            string name = GetTagNameMap()[tagType] as string;
            return name ?? "Unknown tag (0x" + tagType.ToString("x4") + ")";
        }

        /// <summary>A readable form of the tag's value; null if the directory has none.</summary>
        public virtual string GetDescription(int tagType)
        {
            return GetString(tagType);
        }

        /// <summary>Numbers as written, fractions in lowest terms, dates as yyyy:MM:dd HH:mm:ss, lists space separated.</summary>
        protected static string FormatValue(object value)
        {
            if (value is DateTime)
                return ((DateTime)value).ToString("yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture);
            if (value is Rational)
                return ((Rational)value).Simplify().ToString();
            if (value is string)
                return (string)value;
            Array array = value as Array;
            if (array != null)
            {
                StringBuilder sb = new StringBuilder();
                foreach (object item in array)
                {
                    if (sb.Length > 0)
                        sb.Append(' ');
                    sb.Append(FormatValue(item));
                }
                return sb.ToString();
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
