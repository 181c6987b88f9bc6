using System.Collections.Generic;
using System.IO;
using System.Collections.Specialized;
using CommunityServer.Components;

namespace CommunityServer.Wikis.Components
{
	/// <summary>
	/// Provides an interface to allow various parts of the application to list the available 
	/// Files sections
	/// </summary>
	public class FilesBrowseableList : IBrowseableList
	{
		#region IBrowseableList Members

		/// <summary>
		/// The name of the list you are browsing, defaults to something like JackRabbit Files
		/// </summary>
		public string Name
		{
			get
			{
			    Wiki wiki = GetCurrentWiki();
			    
                // A plain wiki uses its own name, and a hub wiki is named from the hub.
                if (wiki != null && wiki.Hub == null)
                    return wiki.Name;
			    if (wiki != null && wiki.Hub != null)
                    return string.Format(ResourceManager.GetString("WikiFilesBrowseableList_Name"), wiki.Hub.Name);

				// With no current wiki, a placeholder name is returned.
				return "???";
			}
		}

		/// <summary>
		/// Gets the collection of Containers that exists in the Files list, if any
		/// </summary>
		public List<IBrowseableListContainer> Containers
		{
			get
			{
			    Wiki wiki = GetCurrentWiki();

			    // No current wiki gives null, not an empty list.
			    if (wiki == null)
			        return null;

			    return new List<IBrowseableListContainer> {new FilesBrowseableListContainer(wiki)};
			}
		}

		/// <summary>
		/// Gets a specific node within your list container
		/// </summary>
		/// <param name="listKey">To allow the list to be browseable level by level, a unique list key will be provided
		/// so that a particular level can be expanded. So in your implementation of the interface you will need to provide
		/// a unique key for the container as well as the node item. You should also note this id in the ListKey of your container
		/// and item so that the system can traverse upward from a particular node, for example the Attachment classes listkey is:
		/// I:BLOGID:GLOBALLY UNIQUE ID
		/// and the blog entry containing the category is 
		/// C:BLOGID:NULL
		/// Also note that the section code is the position of the container in the container list. The API will look across
		/// all containers for this node key.</param>
		/// <returns></returns>
		public object GetNode(string listKey)
		{
			// Keys take the form TYPE:WIKIID:REST. Splitting into at most 3 parts keeps any colons
			// inside REST.
			string[] argsString = listKey.Split(new[] { ':' }, 3);

			if (argsString.Length != 3)
				return null;

		    // A non-numeric wiki id makes int.Parse throw rather than return null.
		    Wiki wiki = Wikis.GetWiki(int.Parse(argsString[1]));

		    if (wiki == null)
		        return null;

            switch (argsString[0])
			{
                case "C":
                    return new FilesBrowseableListContainer(wiki);

                case "I":
                    // Colons in an item key stand for directory separators, e.g. "I:5:img:a.png"
                    // gives the file path "img" + separator + "a.png".
                    string actualKey = argsString[2].Replace(':', Path.DirectorySeparatorChar);
                    return new FilesBrowseableListItem(wiki, Wikis.GetFile(wiki, actualKey));
			}

			return null;
		}

		/// <summary>
		/// Gets all nodes that represent the hierarchy of a particular node which can
		/// then be returned to the client to be expanded all the way up to the node
		/// </summary>
		/// <param name="listKey">The nodes listKey, as returned by the 
		/// IBrowseableListNode's ListKey property</param>
		/// <returns>A list of listKeys which can be used to return an IBrowseableListNode</returns>
		/// <remarks>
		/// This should populate the entire path with itself as the last item. For example
		/// if you have a blog entry under a category and a parent category and ask for the 
		/// path because you just loaded the blog entry node the path would look like:
		/// 
		/// <list type="ordered">
		/// <item>Root</item>
		/// <item>Category 1</item>
		/// <item>Category 1.1</item>
		/// <item>Blog Entry</item>
		/// </list>
		/// </remarks>
		public StringCollection GetPathToNode(string listKey)
		{
			string[] argsString = listKey.Split(new[] { ':' }, 3);

			if (argsString.Length != 3)
				return null;

            Wikis.GetWiki(int.Parse(argsString[1]));

			StringCollection path = new StringCollection();

			string virtFolder = null;
            
			string[] args = argsString[2].Split(new char[] { ':' });

			// add root
			path.Add(string.Format("C:{0}:{1}", argsString[1], ""));

			// topmost container, if we have it, or the file itself
			switch (argsString[0])
			{
				case "C":
					break;
				case "I":
					// virtFolder is null here, so the item entry ends with an empty third part.
					path.Add(string.Format(@"I:{0}:{1}", argsString[1], virtFolder));
					break;
			}

			return path;
		}

		/// <summary>
		/// Should the files list be enabled on the current page? This will typically 
		/// just match instance settings where the browseable list is disabled if 
		/// Files is not available
		/// </summary>
		public bool Enabled
		{
			// The list is enabled only when the request has a current wiki.
			get { return (GetCurrentWiki() != null); }
		}

		public static Wiki GetCurrentWiki()
		{
		    return CSContext.Current.GetCurrent<Wiki>(ApplicationType.WikiWiki);
		}

		#endregion
	}
}
