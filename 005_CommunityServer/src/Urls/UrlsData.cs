/*
 * Builds the site's url tables from a SiteUrls XML document. Initialize first reads the
 * transformers as token-to-replacement pairs. It then creates one Location per locations entry
 * and, while doing so, adds each of that location's url entries to Paths (name to address) and
 * ReversePaths (lowercased address to name) and registers rewrite rules on the location. Mappings
 * are read last. FormatUrl looks names up in Paths and fills their placeholders with
 * string.Format.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Xml;
using System.Reflection;

namespace CommunityServer.Urls
{
	/// <summary>
	/// Holds the url paths, locations and mappings read from the site url configuration.
	/// </summary>
	public class UrlsData
	{

		protected NameValueCollection _paths;
		protected NameValueCollection _reversePaths;
		protected string _locationFilter;
		protected LocationSet _locationSet;
		protected ArrayList _mappings = new ArrayList();

		public UrlsData(XmlDocument doc, string globalPath) 
		{
			_paths = new NameValueCollection();
			_reversePaths = new NameValueCollection();
			Initialize(doc, globalPath);


		}

		protected void Initialize(XmlDocument doc, string globalPath) 
		{
		    // Only a non-null globalPath is trimmed. Path-based url entries read its Length, so
		    // those need a non-null value.
		    if (globalPath != null)
		    {
		        globalPath = globalPath.Trim();
		    }

		    // Transformers are built first because url paths, patterns and vanity targets apply
		    // them while locations are being read.
		    XmlNode xmlTransforms = doc.SelectSingleNode("SiteUrls/transformers");
			ListDictionary transforms = CreateTransformers(xmlTransforms);

			XmlNode xmlLocations = doc.SelectSingleNode("SiteUrls/locations");
			_locationSet = CreateLocationSet(xmlLocations, globalPath, transforms);
			_locationFilter = _locationSet.Filter;

			CreateMappings(doc.SelectSingleNode("SiteUrls/mappings"), globalPath);
		}

		private void CreateMappings(System.Xml.XmlNode maps, string globalPath)
		{
			if (maps == null)
				return;

			foreach (XmlNode childNode in maps.ChildNodes)
			{
				if(childNode == null || childNode.NodeType == XmlNodeType.Comment)
					continue;

				XmlAttribute locationAttribute = childNode.Attributes["location"];
				XmlAttribute pathAttribute = childNode.Attributes["path"];

				if( locationAttribute != null && pathAttribute != null)
				{
					// Example: global path /cs and path /forums give /cs//forums, and replacing
					// the double slash yields /cs/forums.
					string path = (globalPath + "/" + pathAttribute.Value).Replace("//", "/");
					var mapping = new ApplicationKeyMapping(locationAttribute.Value, path);
					_mappings.Add(mapping);
				}
			}
		}

		static private ListDictionary CreateTransformers(XmlNode transformers) 
		{
			ListDictionary transforms = new ListDictionary();

			// The transformers node must exist, and each non-comment child needs key and value
			// attributes. An empty key is ignored, and a repeated key keeps the last value.
			foreach(XmlNode node in transformers.ChildNodes)
			{
				if(node.NodeType == XmlNodeType.Comment)
					continue;

				string key = node.Attributes["key"].Value;
				string val = node.Attributes["value"].Value;

			    if (! string.IsNullOrEmpty(key)) {
			        transforms[key] = val;
			    }
			}

			return transforms;
		}

		private void CreateUrls(string locName, Location loc, XmlNode urls, ListDictionary transforms, string globalPath)
		{
			foreach(XmlNode node in urls.ChildNodes)
			{
				if( node.NodeType != XmlNodeType.Comment && node.Name == "url" )
				{
					string name = node.Attributes["name"].Value;

					XmlAttribute navigateUrlNode = node.Attributes["navigateUrl"];	

					if(navigateUrlNode != null)					
					{
						// A fixed navigateUrl is stored as given, with no transforms, reverse
						// entry or rewrite rule.
						_paths.Add(name, navigateUrlNode.Value);
					}
					else
					{
						//inherit path from location.path, get extension from url node
						string path = node.Attributes["path"].Value;

						foreach(string transform in transforms.Keys)
						{
							path = path.Replace(transform, transforms[transform].ToString());
						}

						// Url names should be unique, because NameValueCollection.Add keeps
						// duplicates and its indexer joins them with commas.
						_paths.Add(name, loc.Path + path);

						// The reverse key drops every occurrence of the global path and is
						// lowercased only when a global path is set. Example: with global path /cs
						// and location path /cs/forums/, path default.aspx maps back from
						// /forums/default.aspx.
						string reversePath = loc.Path + path;

						if(globalPath.Length > 0)
						{
							reversePath = reversePath.Replace(globalPath, "").ToLower();
						}

						_reversePaths.Add(reversePath, name);

						// now set up rewriting if necessary
						XmlAttribute vanityNode = node.Attributes["vanity"];
						XmlAttribute patternNode = node.Attributes["pattern"];
						XmlAttribute pageNode = node.Attributes["page"];
						XmlAttribute physicalPathNode = node.Attributes["physicalPath"];
						XmlAttribute redirectNode = node.Attributes["redirect"];
						XmlAttribute indexableNode = node.Attributes["indexable"];
						XmlAttribute applicationTypeNode = node.Attributes["applicationType"];

						// A rewrite rule needs both vanity and pattern attributes. A pattern that
						// does not start with a slash is taken relative to the location path.
						if( (vanityNode != null) && (patternNode != null)) 
						{
							string pattern = (patternNode.Value.StartsWith("/") ? string.Empty : loc.Path) + patternNode.Value;
							string applicationType = (applicationTypeNode == null ? null : applicationTypeNode.Value);

							string vanity = null;

							// Without physicalPath, the vanity target is relative to the
							// location's physical path unless it starts with a slash. With
							// physicalPath, the target is the global path plus physicalPath plus
							// vanity.
							if(physicalPathNode == null)
							{
								vanity = (vanityNode.Value.StartsWith("/") ? string.Empty : loc.PhysicalPath) + vanityNode.Value;
							}
							else
							{
								vanity = globalPath + physicalPathNode.Value + vanityNode.Value;
							}

							string page = (pageNode == null ? null : pageNode.Value);

							foreach(string transform in transforms.Keys)
							{
								pattern = pattern.Replace(transform, transforms[transform].ToString());
								vanity = vanity.Replace(transform, transforms[transform].ToString());
							}

							// Only the exact value true turns on redirect.
							bool redirect = (redirectNode != null ? redirectNode.Value == "true" : false);

							var willBeIndexed = IndexableOption.Indexable;

							// The indexable value is lowercased in place on the XML attribute.
							// false or notindexable give NotIndexable, firstpageonly gives
							// FirstPageOnly, and any other value or no attribute keeps Indexable.
							if (indexableNode != null)
								indexableNode.Value = indexableNode.Value.ToLowerInvariant();

							if((indexableNode != null)
								&& ((indexableNode.Value.Equals("false"))
									 || (indexableNode.Value.Equals("notindexable"))))
							{
								willBeIndexed = IndexableOption.NotIndexable;
							} 
							else if((indexableNode != null)
								&& (indexableNode.Value.Equals("firstpageonly")))
							{
								willBeIndexed = IndexableOption.FirstPageOnly;
							}

							// Rule names join location and url names, so a location blogs with url
							// post gives blogs.post.
							loc.Add(new ReWrittenUrl(locName + "." + name, pattern, vanity, page, redirect, willBeIndexed, applicationType));
						}
					}
				}
			}
		}

		private LocationSet CreateLocationSet(XmlNode basePaths, string globalPath, ListDictionary transforms)
		{
			LocationSet locations = new LocationSet();
			// A type attribute on the locations element replaces Location as the default type.
			// That type needs a constructor taking string, string, string, bool and string for
			// entries that name no type of their own.
			XmlAttribute typeAttribute = basePaths.Attributes["type"];
			Type t = null;

			if (typeAttribute != null)
			{
				t = Type.GetType(typeAttribute.Value);
			}
			else
			{
				t = typeof(Location);
			}
			
			if (t==null)
			{
				throw new UrlDataException("Could not load default location type");
			}
			
			ConstructorInfo c = t.GetConstructor(new Type[] { typeof(string), typeof(string), typeof(string), typeof(bool), typeof(string) });

			foreach(XmlNode curNode in basePaths.ChildNodes)
			{
				if( curNode.NodeType != XmlNodeType.Comment && curNode.Name == "location" ) 
				{					
					XmlAttribute nameNode = curNode.Attributes["name"];
					XmlAttribute pathNode = curNode.Attributes["path"];
					XmlAttribute physPathNode = curNode.Attributes["physicalPath"];
					XmlAttribute excludeNode = curNode.Attributes["exclude"];
					XmlAttribute typeNode = curNode.Attributes["type"];
					XmlAttribute themeDirNode = curNode.Attributes["themeDir"];
					XmlAttribute applicationTypeNode = curNode.Attributes["applicationType"];

					if( nameNode != null && pathNode != null )
					{
						string physPath = null;
						
						if(physPathNode != null)
						{
							physPath = globalPath + physPathNode.Value;
						}

						// exclude goes through Boolean.Parse, so any value other than true or
						// false (in any letter case) throws FormatException.
						bool exclude = (excludeNode != null && Boolean.Parse(excludeNode.Value));

						string themeDir = (themeDirNode == null ? string.Empty : themeDirNode.Value);

						string applicationType = (applicationTypeNode == null ? null : applicationTypeNode.Value);

						Location location = null;
						string path = globalPath + pathNode.Value;
						
						if(typeNode == null)
						{
							location = c.Invoke(new object[] {path, physPath, themeDir, exclude, applicationType}) as Location;
						}
						else
						{
							// A per-location type overrides the default and must both load and
							// derive from Location, or UrlDataException is thrown.
							Type locType = Type.GetType(typeNode.Value);
							if (locType == null)
							{
								throw new UrlDataException("Type for custom location could not be loaded " + typeNode.Value);							
							}	

							location = Activator.CreateInstance(locType, new object[] {path, physPath, themeDir, exclude, applicationType}) as Location;
							if (location == null)
							{
								throw new UrlDataException("Type for custom location could not be loaded as an instance of Location" + typeNode.Value);		
							}	
						}
						
						locations.Add(nameNode.Value, location);
						
						// Urls are created right after their location is added, so each rewrite
						// rule is registered on its own location.
						CreateUrls(
							nameNode.Value,
							location,
							curNode,
							transforms,
							globalPath);															
					}
				}
			}

			return locations;
		}

		public string FormatUrl(string name)
		{
			return FormatUrl(name, null);
		}

		public virtual string FormatUrl(string name, params object[] parameters) 
		{
			// Without parameters the stored path is returned as is, and an unknown name yields
			// null. With parameters, its placeholders are filled by string.Format.
			if(parameters == null)
				return Paths[name];

			return string.Format(Paths[name], parameters);
		}

		/// <summary>
		/// These getters return the live collections, so changes made by callers affect every later
		/// lookup.
		/// </summary>
		public ArrayList Mappings
		{
			get { return _mappings; }
		}

		public LocationSet LocationSet
		{
			get { return _locationSet; }
		}
		
		public string LocationFilter
		{
			get { return _locationFilter; }
		}
		
		public NameValueCollection Paths
		{
			get { return _paths; }
		}
		
		public NameValueCollection ReversePaths
		{
			get { return _reversePaths; }
		}
	}
}
