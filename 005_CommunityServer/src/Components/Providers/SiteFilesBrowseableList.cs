/*
 * Presents site-file storage as a browseable list made of a root folder container, a way to
 * rebuild a node from its string key, and the chain of keys from the root down to a node. A key is
 * "C:" for a folder or "I:" for a file, followed by the relative path with ':' in place of the
 * directory separator. GetNode and GetPathToNode both parse that key format, and Enabled depends
 * on the storage setting and on the current user being an administrator.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using CommunityServer.Configuration;
using Valbeto.Glow;

namespace CommunityServer.Components.Providers
{
	/// <summary>
	/// Gallery of all Site Files
	/// </summary>
	public class SiteFilesBrowseableList : IBrowseableList
	{

        #region IBrowseableList Members
        public string Name
		{
			get
			{
				return string.Format(ResourceManager.GetString("SiteFilesBrowseableList_Name"), CSContext.Current.SiteSettings.SiteName);
			}
		}
		
		public List<IBrowseableListContainer> Containers
		{
			get
			{
				CSConfiguration config = CSConfiguration.GetConfig();
				// When site-file storage is switched off this returns null, not an empty list.
				if (!config.EnableSiteFileStorage)  
					return null;

				return new List<IBrowseableListContainer>(new IBrowseableListContainer[] { new SiteFilesBrowseableListContainer(null) });
			}
		}
		
		public object GetNode(string listKey)
		{
			// The split stops after the first colon, so the path keeps its inner colons:
			// "I:images:logo.png" gives "I" and "images:logo.png".
			string[] keyParts = listKey.Split(new[] { ':' }, 2);
			if (keyParts.Length != 2)
				return null;

			string path;
			string fileName;

			switch(keyParts[0])
			{ 
				case "C":
					return new SiteFilesBrowseableListContainer(keyParts[1].Replace(':', Path.DirectorySeparatorChar));
				case "I":
					path = keyParts[1].Replace(':', Path.DirectorySeparatorChar);
					// A separator at position 0, or no separator at all, takes the else branch and
					// treats the whole path as the file name. "images\logo.png" splits into folder
					// "images" and file "logo.png".
					if (path.IndexOf(Path.DirectorySeparatorChar) > 0)
					{
						fileName = path.Substring(path.LastIndexOf(Path.DirectorySeparatorChar) + 1);
						path = path.Substring(0, path.LastIndexOf(Path.DirectorySeparatorChar));
					}
					else
					{
						fileName = path;
						path = string.Empty;
					}
					// The item keeps the full relative path, while the lookup uses the folder and
					// file name separately.
					return new SiteFilesBrowseableListItem(keyParts[1].Replace(':', Path.DirectorySeparatorChar), SiteFiles.GetFile(path, fileName));
			}

			return null;
		}

		public StringCollection GetPathToNode(string listKey)
		{	
			string[] keyParts = listKey.Split(new[] { ':' }, 2);
			if (keyParts.Length != 2)
				return null;

			StringCollection pathKeys = new StringCollection();
			string itemPath = null;
			string[] relativeNodes = keyParts[1].Split(new[] { ':' });

			// The root folder key "C:" always comes first, so the chain starts at the root.
			pathKeys.Add(string.Format("C:{0}", ""));

			switch(keyParts[0])
			{ 
				case "C":
					foreach(string relativeNode in relativeNodes)
					{
						if (itemPath == null)
							itemPath = relativeNode;
						else
							itemPath += ":" + relativeNode;
						
						pathKeys.Add(string.Format("C:{0}", itemPath));
					}
					break;
				case "I":
					// Every segment but the last is a folder. "I:a:b:c.png" gives "C:", "C:a",
					// "C:a:b", "I:a:b:c.png".
					for(int i = 0; i < relativeNodes.Length; i++)
					{
						if (itemPath == null)
							itemPath = relativeNodes[i];
						else
							itemPath += ":" + relativeNodes[i];

						if (i == relativeNodes.Length - 1)
							pathKeys.Add(string.Format("I:{0}", itemPath));
						else
							pathKeys.Add(string.Format("C:{0}", itemPath));			
					}	
					break;

			}

			return pathKeys;
		}
		
		public bool Enabled
		{
			get 
			{ 
				CSConfiguration config = CSConfiguration.GetConfig();
				return (config.EnableSiteFileStorage) && (CSContext.Current.User.IsAdministrator);

			}
		}
		#endregion

	}

}
