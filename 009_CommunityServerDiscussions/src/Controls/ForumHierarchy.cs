/*
 * Renders a forum navigation tree: one top-level list per forum group, with only the current
 * group's forums drawn. When a current forum is known, its chain of ancestors is collected first,
 * and only forums whose parent is the root or in that chain are drawn, recursing into their
 * children. Without a current forum, the group's forums are drawn as single nodes. Toggle images
 * call back to the server through ASP.NET client callbacks, and RaiseCallbackEvent writes the
 * clicked forum's children into the same buffer that GetCallbackResult returns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	public class ForumHierarchy : WrappedContentBase, ICallbackEventHandler
	{
		public string ExpandedImageUrl
		{
			// Unless it was set, this falls back to the image embedded in the assembly as a web
			// resource.
			get { return (string)ViewState["ExpandedImageUrl"] ?? Page.ClientScript.GetWebResourceUrl( typeof( ForumHierarchy ), "CommunityServer.Discussions.Controls.Forum.expanded.gif" ); }
			set { ViewState["ExpandedImageUrl"] = value; }
		}

		public string CollapsedImageUrl
		{
			get { return (string)ViewState["CollapsedImageUrl"] ?? Page.ClientScript.GetWebResourceUrl( typeof( ForumHierarchy ), "CommunityServer.Discussions.Controls.Forum.collapsed.gif" ); }
			set { ViewState["CollapsedImageUrl"] = value; }
		}

		public string ListCssClass
		{
			get { return (string)ViewState["ListCssClass"] ?? "CommonHierarchicalList"; }
			set { ViewState["ListCssClass"] = value; }
		}

		public string ListItemCssClass
		{
			get { return (string)ViewState["ListItemCssClass"] ?? string.Empty; }
			set { ViewState["ListItemCssClass"] = value; }
		}

		public string SelectedItemCssClass
		{
			get { return (string)ViewState["SelectedItemCssClass"] ?? "Selected"; }
			set { ViewState["SelectedItemCssClass"] = value; }
		}

		public int TruncatePageNamesAt
		{
			get { return (int)(ViewState["TruncatePageNamesAt"] ?? 0); }
			set { ViewState["TruncatePageNamesAt"] = value; }
		}

		public string LoadingCssClass
		{
			get { return (string)ViewState["LoadingCssClass"] ?? string.Empty; }
			set { ViewState["LoadingCssClass"] = value; }
		}

		public string LoadingText
		{
			get { return (string)ViewState["LoadingText"] ?? "Loading..."; }
			set { ViewState["LoadingText"] = value; }
		}

		public string LoadingResourceName
		{
			get { return (string)ViewState["LoadingResourceName"] ?? string.Empty; }
			set { ViewState["LoadingResourceName"] = value; }
		}

		public string LoadingResourceFile
		{
			get { return (string)ViewState["LoadingResourceFile"] ?? string.Empty; }
			set { ViewState["LoadingResourceFile"] = value; }
		}

		public string TopLevelItemCssClass
		{
			get { return (string)ViewState["TopLevelItemCssClass"] ?? string.Empty; }
			set { ViewState["TopLevelItemCssClass"] = value; }
		}

		/// <summary>
		/// Maps section IDs to the current forum and each of its ancestors.
		/// BuildParentForumHierarchy fills it, and it decides which branches are drawn open.
		/// </summary>
		private readonly Dictionary<int, Forum> _currentForumHierarchy = new Dictionary<int, Forum>();

		private Forum _currentForum;

		public override object DataSource
		{
			get
			{
				if (_currentForum == null)
				{
					// Resolved from the page context on first read and then cached; the setter
					// replaces it.
					_currentForum = ForumControlUtility.Instance().GetCurrentForum(this);
				}

				return _currentForum;
			}
			set
			{
				if (value is Forum)
				{
					_currentForum = value as Forum;
				}
				else
					throw new InvalidCastException("DataSource must be a valid Wiki object");
			}
		}

		public int TotalForumGroupsToDisplay
		{
			get
			{
				if (null == ViewState["TotalForumGroupsToDisplay"])
				{
					return 1;
				}
				else
				{
					return (int)ViewState["TotalForumGroupsToDisplay"];
				}
			}
			set
			{
				ViewState["TotalForumGroupsToDisplay"] = value;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);
			if(!this.Visible) return;

			{
				RegisterClientScriptsToPage();
			}
		}

		private void RegisterClientScriptsToPage()
		{
			ForumControlUtility instance = ForumControlUtility.Instance();

            // Exposes the collapsed and expanded image URLs as global script variables for the
            // registered toggle script.
            string strClientScriptBlock = "var colImgUrl= '"
				+ Context.Response.ApplyAppPathModifier(this.CollapsedImageUrl)
				+ "';var expImgUrl= '"
				+ Context.Response.ApplyAppPathModifier(this.ExpandedImageUrl)
				+ "';";

			// CallServer(arg) sends arg to RaiseCallbackEvent and passes the reply to the client
			// function ReceiveServerData.
			string cbReference = Page.ClientScript.GetCallbackEventReference(this, "arg", "ReceiveServerData", "");
			string callbackScript = "function CallServer(arg,context)"
				+ "{" + cbReference + ";}";
			
			instance.RegisterClientScriptBlock( this, this.GetType(), this.GetType().Name, strClientScriptBlock, true );
			instance.RegisterClientScriptResource( this, this.GetType(), "CommunityServer.Discussions.Components.Controls.Forum.ForumHierarchy.js" );
			instance.RegisterClientScriptBlock( this, this.GetType(), this.GetType().Name + "clientcallback",callbackScript, true );
		}

		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
			var forumGroups = ForumGroups.GetForumGroups(true,false,false);

			foreach(CommunityServer.Components.Group forumGroup in forumGroups)
			{
				string forumGroupUrl = SiteUrls.Instance().UrlData.FormatUrl("forumGroup", forumGroup.GroupID);
				// Each group opens its own list. The closing tags come after any forum nodes, so
				// nested lists sit inside the group's item.
				_markup.AppendFormat("<ul class=\"{0}\"><li {1}><a href=\"{2}\">{3}</a>", ListCssClass, 
					String.IsNullOrEmpty(TopLevelItemCssClass) ? "" : "class=\"" + TopLevelItemCssClass + "\"", forumGroupUrl,forumGroup.Name);

				CommunityServer.Components.Group currentGroup = ForumControlUtility.Instance().GetCurrentGroup(this);
				if (currentGroup != null && currentGroup.Equals(forumGroup))
				{
					// This reads the field and not DataSource, so a forum is only known here if it
					// was set or resolved earlier.
					if(_currentForum != null)
					{
						// The tree is expanded only when the current forum belongs to this group;
						// otherwise the group shows no forums.
						if (currentGroup.GroupID == _currentForum.GroupID)
						{
							BuildParentForumHierarchy(_currentForum);

							PagedSet<Forum> forums = Forums.GetForumsByForumGroupID(forumGroup.GroupID, true, false, true, true);
							foreach (Forum forum in forums.Items)
							{
								if (IsParentVisible(forum.ParentID))
								{
									AddNodeToMarkup(forum);
								}
							}
						}
					}
					else
					{

						// With no current forum, each forum is drawn without children, which the
						// toggle callback fills in on demand.
						var forums = Forums.GetForumsByForumGroupID(forumGroup.GroupID, true, false, false, false,true);
						foreach (var forum in forums.Items)
						{
							AddSingleNodeToMarkup(forum);
						}
					}
				}
				_markup.Append("</li></ul>");
			}
			control.Controls.Add(new LiteralControl(_markup.ToString()));
		}

		private bool IsParentVisible(int parentId)
		{
			// A parent ID of 0 marks a top-level forum, which is always shown.
			return _currentForumHierarchy.ContainsKey(parentId) || parentId == 0;
		}

		private void AddNodeToMarkup(Section forum)
		{
			_markup.Append(GenerateNodeOpeningMarkup(forum));

			if (forum.HasChildSections)
			{
				// Ancestors of the current forum are drawn open and get the expanded image. The
				// current forum and all other forums get the collapsed image.
				var isVisible = !_currentForumHierarchy.ContainsKey(forum.SectionID);
				if (_currentForum.SectionID == forum.SectionID)
				{
					isVisible = true;
				}
				_markup.Append(GenerateToggleImageMarkup(isVisible, forum.SectionID.ToString()));
			}

			_markup.Append(GenerateLinkMarkup(forum));

			foreach (Section child in forum.Sections)
			{
				// Children are drawn only under ancestors. The current forum's own children are
				// left for the callback, and other forums' children fail the parent check.
				if (IsParentVisible(child.ParentID) && forum.SectionID != _currentForum.SectionID)
				{
					AddNodeToMarkup(child);
				}
			}

			_markup.Append(GenerateNodeClosingMarkup());

		}

		private void AddSingleNodeToMarkup(Section forum)
		{
			_markup.Append(GenerateNodeOpeningMarkup(forum));

			if (forum.HasChildSections)
			{
				_markup.Append(GenerateToggleImageMarkup(true, forum.SectionID.ToString()));
			}

			_markup.Append(GenerateLinkMarkup(forum));

			_markup.Append(GenerateNodeClosingMarkup());
		}

		private string GenerateLinkMarkup(Section forum)
		{
			StringBuilder markup = new StringBuilder();
			markup.AppendFormat( "<a href=\"{0}\"", forum.Url );
			if( _currentForum != null && forum.SectionID == _currentForum.SectionID )
			{
				markup.AppendFormat( " class=\"{0}\"", SelectedItemCssClass );
			}
			markup.AppendFormat( ">{0}</a>", forum.Name );
			// Child nodes are written inside this div, and GenerateNodeClosingMarkup closes it.
			markup.AppendFormat( "<div id=\"fh_child_{0}\">", forum.SectionID );
			return markup.ToString();
		}

		private string GenerateNodeOpeningMarkup(Section forum)
		{
			StringBuilder markup = new StringBuilder();
			markup.Append("<ul");
			markup.AppendFormat(" class=\"{0}\"", ListCssClass);
			markup.Append(">");
			markup.AppendFormat("<li {0}>", String.IsNullOrEmpty(ListItemCssClass) ? "" : "class=\"" + ListItemCssClass + "\"");
			return markup.ToString();
		}

		private string GenerateNodeClosingMarkup()
		{
			return "</div></li></ul>";
		}

		private string GenerateToggleImageMarkup(bool isVisible,string forumId)
		{
			// When isVisible is true the collapsed image is shown. A click toggles the node on the
			// client and sends the forum's section ID to the server.
			return String.Format("<a href=\"#\" onclick=\"toggleForumHeirarchyChild(this);CallServer('{1}');return false;\"><img src=\"{0}\" title=\"Toggle Child Node\" border=\"0\"></a>", isVisible ? Context.Response.ApplyAppPathModifier(CollapsedImageUrl) : Context.Response.ApplyAppPathModifier(ExpandedImageUrl),forumId);
		}

		private void BuildParentForumHierarchy(Forum startingForum)
		{
			// Walks up through ParentID until it reaches a root forum, adding each forum on the
			// way. For example, forum 7 under forum 3 under the root stores 7 and then 3.
			_currentForumHierarchy.Add(startingForum.SectionID, startingForum);
			if (startingForum.ParentID == 0)
			{
				return;
			}
			Discussions.Components.Forum parent = Forums.GetForum(startingForum.ParentID);

			BuildParentForumHierarchy(parent);
		}

		#region ICallbackEventHandler Members

		public void RaiseCallbackEvent(string eventArgument)
		{
			// The argument is the section ID sent by CallServer; a non-numeric value makes
			// int.Parse throw.
			int parentSectionId = int.Parse(eventArgument);
			CommunityServer.Components.SectionQuery query = new CommunityServer.Components.SectionQuery();
			query.ParentSectionID = parentSectionId;
			var forums = Forums.GetForums(query, CSContext.Current, true, false);

			// The reply is the parent ID, a pipe, then the child markup, for example "12|<ul ...".
			_markup.AppendFormat(parentSectionId + "|");

			foreach (var forum in forums.Items)
			{
				AddSingleNodeToMarkup(forum);
			}
		}

		public string GetCallbackResult()
		{
			// Returns whatever RaiseCallbackEvent appended to the buffer during this callback
			// request.
			return _markup.ToString();
		}

		#endregion

		/// <summary>
		/// Page rendering and callback handling share this buffer, and each request builds one
		/// output in it.
		/// </summary>
		private readonly StringBuilder _markup = new StringBuilder();
	}
}
