/*
 * Describes one Exif tag for display and formats its value. GetDescriptor looks the tag up in a
 * per-language table, using the user's language or the configured default. On a cache miss,
 * GetResources(language) parses that language's ExifMetadata.xml into descriptors keyed by
 * ExifProperty and caches the table. ToString renders Value by FormatCode into the Format pattern,
 * and CompareTo orders descriptors by description.
 */
using System;
using System.Collections;
using System.Web.Caching;
using System.Xml;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Galleries.Components {
	
	public class MetadataDescriptor : IComparable{

		private ExifProperty tagType;
		private string description;
		private PropertyFormat formatCode;
		private string format;
		private object value;

		/// <summary>
		/// Gets or sets the type of the metadata.
		/// </summary>
		/// <value>The type of the metadata.</value>
		public ExifProperty TagType{ set{ tagType = value; } get{ return tagType; } }
		
		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
		public string Description{ set{ description = value; } get{ return description; } }

		/// <summary>
		/// Gets or sets the format code.
		/// </summary>
		/// <value>The format code.</value>
		public PropertyFormat FormatCode{ set{ formatCode = value; } get{ return formatCode; } }

		/// <summary>
		/// Gets or sets the format.
		/// </summary>
		/// <value>The format.</value>
		public string Format{ set{ format = value; } get{ return format; } }

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>The value.</value>
		public object Value{ set{ this.value = value; } get{ return value; } }

		/// <summary>
		/// Converts to string.
		/// </summary>
		/// <returns>The descriptor value formatted as a string.</returns>
		public override string ToString()
		{
			string val = "";
			// handle custom formatting of date time
			if(this.value is string)
			{
				// Strings in the yyyy:MM:dd HH:mm:ss pattern are parsed; one that fails to parse
				// shows as DateTime.MinValue, written with the user's date format and the site's
				// time format.
				if(this.formatCode == PropertyFormat.DateTime)
				{
					DateTime date = DateTime.MinValue;
					try
					{
						date = DateTime.ParseExact((string)this.value, "yyyy:MM:dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.CurrentInfo, System.Globalization.DateTimeStyles.AllowWhiteSpaces);
					}
					catch
					{
						date = DateTime.MinValue;
					}
					val = date.ToString(CSContext.Current.User.Profile.DateFormat) + " " + date.ToString(CSContext.Current.SiteSettings.TimeFormat);
				}
				else
				{
					val = this.value.ToString();
				}
			}
			else if(this.value is Rational)
			{
				// Decimal style prints e.g. 1/3 as "0.33"; otherwise the fraction is reduced, so
				// 10/20 shows as "1/2", and the reduced terms are written back into the Rational.
				val = ((Rational)this.value).ToString(this.formatCode);
			}
			else
			{
				val = this.value.ToString();
			}
			// Format comes from the XML and is expected to hold a {0} placeholder; an empty format
			// element becomes "{0}", which shows the value alone.
			return String.Format(this.format, val);
		}

		public static MetadataDescriptor GetDescriptor(ExifProperty prop)
		{
			// Yields null when the table has no descriptor for the tag.
			return GetResources()[prop] as MetadataDescriptor;
		}

		public static MetadataDescriptor GetDescriptor(ExifProperty prop, Object value)
		{
			MetadataDescriptor descriptor = GetDescriptor(prop);
			descriptor.Value = value;
			return descriptor;
		}

		private static Hashtable GetResources()
		{
			string language = CSContext.Current.User.Profile.Language;
			if(language == "")
			{
				language = CSConfiguration.GetConfig().DefaultLanguage;
			}
			return GetResources(language);
		}

		private static Hashtable GetResources(String language)
		{
			CSContext context = CSContext.Current;
			String cacheKey = "ExifMetadataResources-" + language;
			Hashtable exifHash = CSCache.Get(cacheKey) as Hashtable;
			if (exifHash == null)
			{
				String descriptorLocation = null;
				descriptorLocation = context.Context.Server.MapPath("~" + CSConfiguration.GetConfig().FilesPath + "/Languages/" + language + "/metadata/ExifMetadata.xml");
				// The dependency is stored with the cached table so the entry can be dropped when
				// the XML file changes.
				CacheDependency cacheDependency = new CacheDependency(descriptorLocation);
				XmlDocument tagDefinitions = new XmlDocument();
				exifHash = new Hashtable();
				try
				{
					tagDefinitions.Load(descriptorLocation);
				}
				catch
				{
					// Nothing is cached after a load failure, so each later call tries the file
					// again.
					return null;
				}
				foreach(XmlNode childNode in tagDefinitions.SelectSingleNode("tags").ChildNodes)
				{
					if(childNode.NodeType == XmlNodeType.Comment)
					{
						continue;
					}
					MetadataDescriptor metadata  = new MetadataDescriptor();
					// The type attribute must name an ExifProperty member, matched ignoring case;
					// an unknown name makes Enum.Parse throw.
					metadata.TagType  = (ExifProperty)Enum.Parse(typeof(ExifProperty), childNode.Attributes["type"].Value, true);
					metadata.Description = childNode.SelectSingleNode("description").InnerText;

					XmlNode formatNode = childNode.SelectSingleNode("format");
					// The style attribute is optional; without it FormatCode keeps its default
					// value.
					if(formatNode.Attributes["style"] != null )
					{
						metadata.FormatCode  = (PropertyFormat)Enum.Parse(typeof(PropertyFormat), formatNode.Attributes["style"].Value, true);
					}
					if(formatNode.InnerText == "")
					{
						metadata.Format = "{0}";
					}
					else
					{
						metadata.Format = formatNode.InnerText;
					}
					// Hashtable.Add throws on a repeated type, so a duplicate tag in the file
					// stops the build and nothing is cached.
					exifHash.Add(metadata.TagType, metadata);
				}
				CSCache.Max(cacheKey, exifHash, cacheDependency);
			}
			return exifHash;
		}

		/// <summary>
		/// Compares to.
		/// </summary>
		/// <param name="obj">The obj.</param>
		/// <returns></returns>
		public int CompareTo(Object obj)
		{
			if(!(obj is MetadataDescriptor))
			{
				throw new ArgumentException("Specified object is not of type MetadataDescriptor");
			}
			MetadataDescriptor md = (MetadataDescriptor)obj;
			return this.description.CompareTo(md.description);
		}
	}
}
