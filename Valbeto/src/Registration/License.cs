/*
 * Reads a licence XML element into a read-only object that holds its product, an optional expiry
 * date, named property values and a list of enabled components. Property names and component names
 * are matched ignoring case. The typed getters convert the stored strings with the invariant
 * culture. GetInt and GetBool give 0 or false for names the licence lacks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Valbeto.Registration
{
    /// <summary>
    /// One installed licence: the product it is for, when it ends, and its named values
    /// (limits such as NumberOfForums, enabled components, and so on).
    /// <code>
    /// &lt;License product="CommunityServer" expires="2030-01-01"&gt;
    ///   &lt;Property name="NumberOfForums" value="50" /&gt;
    ///   &lt;Component name="Points" /&gt;
    ///   &lt;Signature xmlns="http://www.w3.org/2000/09/xmldsig#"&gt;...&lt;/Signature&gt;
    /// &lt;/License&gt;
    /// </code>
    /// </summary>
    public class License
    {
        private readonly string product;
        private readonly DateTime expires;
        private readonly bool hasExpiration;
        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<string> components = new List<string>();

        /// <summary>Reads the licence element; signature checking is LicenseStore's job.</summary>
        internal License(XmlElement root)
        {
            if (root == null || root.Name != "License" || string.IsNullOrEmpty(root.GetAttribute("product")))
                throw new LicenseException("The text is no licence.");
            product = root.GetAttribute("product");
            string expiresText = root.GetAttribute("expires");
            hasExpiration = !string.IsNullOrEmpty(expiresText);
            // A missing expires attribute means no expiry, which is kept as DateTime.MaxValue.
            // Text that is not a date makes DateTime.Parse throw FormatException.
            expires = hasExpiration ? DateTime.Parse(expiresText, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal) : DateTime.MaxValue;

            foreach (XmlNode node in root.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element == null)
                    continue;
                if (element.Name == "Property")
                    values[element.GetAttribute("name")] = element.GetAttribute("value");
                else if (element.Name == "Component")
                    components.Add(element.GetAttribute("name"));
            }
        }

        public string Product { get { return product; } }
        public bool HasExpiration { get { return hasExpiration; } }
        public DateTime Expires { get { return expires; } }
        /// <summary>
        /// The comparison uses the local clock. An expires of 2030-01-01 reads as local midnight,
        /// so the licence counts as expired as soon as that day begins.
        /// </summary>
        public bool IsExpired { get { return hasExpiration && expires < DateTime.Now; } }
        public ICollection<string> Keys { get { return values.Keys; } }

        public bool IsComponentEnabled(string component)
        {
            return components.Exists(delegate(string c) { return string.Equals(c, component, StringComparison.OrdinalIgnoreCase); });
        }

        public bool ContainsKey(string key)
        {
            return values.ContainsKey(key);
        }

        /// <summary>The named value converted to T; a name the licence lacks throws.</summary>
        public T GetValue<T>(string key)
        {
            string value;
            if (!values.TryGetValue(key, out value))
                throw new KeyNotFoundException(string.Format("The {0} licence has no value '{1}'.", product, key));
            // Strings come back unconverted. For other types a value such as "50" becomes int 50,
            // and text that does not convert throws from Convert.ChangeType.
            if (typeof(T) == typeof(object) || typeof(T) == typeof(string))
                return (T)(object)value;
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public int GetInt(string key)
        {
            return ContainsKey(key) ? GetValue<int>(key) : 0;
        }

        public bool GetBool(string key)
        {
            // A missing name gives false. A present value must read as True or False in any case,
            // so a value of "1" throws.
            return ContainsKey(key) && GetValue<bool>(key);
        }
    }
}
