using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Xml;

namespace CommunityServer.Components
{
	// helper class to create the navigation hierarchy
	//
	internal class NavigationUrls
	{
		/// <summary>
		/// Builds one CSLink per non-comment child of nav. A null nav gives an empty list.
		/// </summary>
		public static ArrayList GetUrls(XmlNode nav, CommunityServer.Urls.UrlsData urlData)
		{
			ArrayList links = new ArrayList();

			if(nav != null)
			{
				foreach(XmlNode node in nav.ChildNodes)
				{
					if(node.NodeType != XmlNodeType.Comment)
					{
						XmlAttribute appTypeAttr = node.Attributes["applicationType"];
						ApplicationType appType = ApplicationType.Unknown;
						if(appTypeAttr != null)
							appType = (ApplicationType)Enum.Parse(typeof(ApplicationType), appTypeAttr.Value, true);

						CSApplicationData appData = ApplicationSet.Applications[appType];
						// Links for a known but disabled application are left out. Links with no
						// matching application entry are kept.
						if(appData == null || appData.Enabled == true)
						{
							XmlAttribute name = node.Attributes["name"];
							XmlAttribute resourceUrl = node.Attributes["resourceUrl"];
							XmlAttribute resourceName = node.Attributes["resourceName"];
							XmlAttribute navigateUrl = node.Attributes["navigateUrl"];
							XmlAttribute text = node.Attributes["text"];
							XmlAttribute roleAttribute = node.Attributes["roles"];
							XmlAttribute targetAttribute = node.Attributes["target"];
							XmlAttribute navTypeAttr = node.Attributes["type"];

							string roles;
							if(roleAttribute == null)
								roles = "Everyone";
							else
								roles = roleAttribute.Value;
							
							string navType = null;
							if(navTypeAttr != null)
								navType = navTypeAttr.Value;

							string url;
							if(resourceUrl == null)
								url = navigateUrl.Value;
							else
								url = urlData.FormatUrl(resourceUrl.Value);

							CSLink l = new CSLink(
								name.Value,
								resourceName == null ? null : resourceName.Value,
								text == null ? null : text.Value,
								url,
								roles,
								navType,
								targetAttribute == null ? null : targetAttribute.Value);

							links.Add(l);
						}
					}
				}
			}

			return links;
		}
	}

	/// <summary>
	/// Encapsulates parameters to query for <see cref="Group" /> type objects
	/// </summary>
	public class GroupQuery
	{
		/// <summary>
		/// Initializes an instance of <c>GroupQuery</c>
		/// </summary>
		public GroupQuery() {}

		/// <summary>
		/// Defaults: all levels, 20 per page, unknown application, and the user group filter on.
		/// </summary>
		public bool IncludeOnlyTopLevelGroups = false;
		public int PageSize = 20;
		public int ParentGroupID = -1;
		public int PageIndex;
		public SortOrder SortOrder;
		public GroupSortBy SortBy;
		public ApplicationType ApplicationType = ApplicationType.Unknown;
		public int GroupID = -1;

	    public bool ApplyUserGroupFilter = true;
	}

	/// <summary>
	/// <b>CSLink</b> represents a menu item (link) in the CommunityServer menu system.<br/><br/>
	/// For more information about site navigation, <see href="02GlossaryOfTerms_SiteSettings.html#SiteNavigation">click here.</see>
	/// </summary>
	public class CSLink
	{
		string _name;
		string _resourceName;
		string _text;
		string _navigateUrl;
		string _roles;
		string _target;
		object navItem;
		ApplicationType _appType = ApplicationType.Unknown;
		
		private int _level = 0;
		private List<CSLink> _childLinks = new List<CSLink>();
		private CSLink _parentLink;

		/// <summary>
		/// navType is a type name. When it resolves, an instance is made with its parameterless
		/// constructor; an unresolved name leaves NavigationItem null.
		/// </summary>
		public CSLink(string name, string resourceName, string text, string navigateUrl, string roles, string navType, string target)
		{
			_name = name;
			_resourceName = resourceName;
			_text = text;
			_navigateUrl = navigateUrl;
			_roles = roles;
			_target = target;
			if(!Globals.IsNullorEmpty(navType))
			{
				// try creating the nav item class
				Type t = Type.GetType(navType);
				if(t != null)
					navItem = Activator.CreateInstance(t);
			}
		}

		public CSLink(string name, string resourceName, string text, string navigateUrl, string roles, string navType)
			: this(name, resourceName, text, navigateUrl, roles, navType, null)
		{}

		/// <summary>
		/// Used for ad hoc links: the text doubles as the name, and the link is open to Everyone.
		/// </summary>
		public CSLink(string text, string navigateUrl)
		{
			_name = text;
			_text = text;
			_navigateUrl = navigateUrl;
			_roles = "Everyone";
		}

		/// <summary>
		/// Returns the text of the label for the link
		/// </summary>
		public string Text
		{
			get
			{
				// A resource name takes priority over the literal text, so the label follows the
				// current resources.
				if(_resourceName != null)
					return ResourceManager.GetString(_resourceName);
				else
					return _text;
			}
		}

		/// <summary>
		/// Returns the ApplicationType(Weblog,Photos,Files,Forums,Gallery,Unknown,Wikis,Spaces,AggBlog,AggForum,AggPhoto) for the link.
		/// </summary>
		public ApplicationType ApplicationType
		{
			get { return _appType; }
			set { _appType = value; }
		}

		/// <summary>
		/// Returns the resource text key for the link
		/// </summary>
		public string ResourceName
		{
			get { return _resourceName; }
		}

		/// <summary>
		/// Returns the target URL for the link
		/// </summary>
		public string NavigateUrl
		{
			get { return _navigateUrl; }
		}

		/// <summary>
		/// Returns the name of the the link
		/// </summary>
		public string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// Returns the allowed roles of the link
		/// </summary>
		public string Roles
		{
			get {return _roles;}
		}

		/// <summary>
		/// Returns the specialized navigation item
		/// </summary>
		public object NavigationItem
		{
			get {return navItem;}
		}

		/// <summary>
		/// Returns the target of the the link as assigned to the HTML target attribue
		/// </summary>
		public string Target
		{
			get{ return _target; }
		}

		/// <summary>
		/// Returns the selected state for the link
		/// </summary>
		public bool IsSelected
		{
			get
			{
				// The selection comes from the request's SelectedNavigation item, a
				// comma-separated list of names. Without it, the current application type in lower
				// case is used. Name matching ignores case.
				CSContext csContext = CSContext.Current;
				string selectedNavigation = null;
				if(csContext.Context != null)
					selectedNavigation = csContext.Context.Items["SelectedNavigation"] as string;
				
				if(selectedNavigation == null)
					selectedNavigation = csContext.ApplicationType.ToString().ToLower();

				string[] selected = selectedNavigation.Split(',');
				foreach(string s in selected)
					if(String.Compare(this.Name, s, true) == 0)
						return true;

				return false;
			}
		}
		
		/// <summary>
		/// Sub links collection
		/// </summary>
		public List<CSLink> ChildLinks
		{
			get { return _childLinks; }
			set { _childLinks = value; }
		}
		
		public int Level
		{
			get { return _level; }
			set { _level = value; }
		}

		public CSLink ParentLink
		{
			get { return _parentLink; }
			set { _parentLink = value; }
		}
	}
}
