using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using CommunityServer;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Files.Components;
using ComponentArt.Web.UI;
using System.Text.RegularExpressions;
using Group = CommunityServer.Components.Group;

namespace CommunityServer.Files.Controls
{
	/// <summary>
	/// Builds a ComponentArt tree of folder groups, folders and categories. Branches off the
	/// current path load on demand through a query-string callback that this same control answers
	/// in OnLoad.
	/// </summary>
	public class FolderTreeForm : WrappedFormBase
	{
		public bool PreLoadFolders { get { return (bool)(ViewState["PreLoadFolders"] ?? false); } set { ViewState["PreLoadFolders"] = value; } }
		public bool PreLoadCategories { get { return (bool)(ViewState["PreLoadCategories"] ?? false); } set { ViewState["PreLoadCategories"] = value; } }
		public bool ShowCategories { get { return (bool)(ViewState["ShowCategories"] ?? false); } set { ViewState["ShowCategories"] = value; } }
        public bool ShowEntryCounts { get { return (bool)(ViewState["ShowEntryCounts"] ?? true); } set { ViewState["ShowEntryCounts"] = value; } }
        /// <summary>
        /// Maximum visible characters of a node name before "..." is appended; 0 or less turns
        /// truncation off. With the default 27, a 40-character name shows as its first 27
        /// characters plus "...".
        /// </summary>
        public int TruncateAt { get { return (int)(ViewState["TruncateAt"] ?? 27); } set { ViewState["TruncateAt"] = value; } }
		public string FolderTreeId { get { return (string)ViewState["FolderTreeId"] ?? string.Empty; } set { ViewState["FolderTreeId"] = value; } }

		private TreeView FolderTree;

        /// <summary>
        /// The key includes ClientID, so two trees on one page each answer only their own
        /// callbacks.
        /// </summary>
        protected string AjaxQueryStringKey { get { return "___" + ClientID; } }
		/// <summary>
		/// Callback value is "GroupID:AppKey"; an empty AppKey means the group's folders are wanted
		/// rather than a folder's categories.
		/// </summary>
		protected string AjaxQueryStringValue = "{0}:{1}";
		/// <summary>
		/// Matches the value written from AjaxQueryStringValue. The key part allows only word
		/// characters, dots and hyphens, and may be empty.
		/// </summary>
		protected string AjaxQueryStringValuePattern = @"(\d+):([\w\.-]*)";

		protected override void AttachChildControls()
		{
			// Runs before any callback handling, because HandleXmlRequest calls
			// EnsureChildControls and needs FolderTree for SelectedNodeCssClass.
			FolderTree = FileControlUtility.Instance().FindControl(this, FolderTreeId) as TreeView;
			if (FolderTree == null)
			{
				throw new InvalidOperationException("FolderTreeId must be a valid ComponentArt TreeView control to render a FolderTreeForm");
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			// Check for an AJAX call. This avoids requiring consumers to create
			// the callback (XmlTreeServiceHandler.axd).
			if (Page.Request.QueryString[AjaxQueryStringKey] != null)
			{
				// On a callback this ends the response, so the rest of the page is never rendered.
				HandleXmlRequest(Page.Request.QueryString[AjaxQueryStringKey]);
			}
		}

		/// <summary>
		/// Binds the group, folder and category nodes to the tree
		/// </summary>
        public override void DataBind()
        {
            base.DataBind();

            PostCategory category = FileControlUtility.Instance().GetCurrentPostCategory(this);
            Folder folder = FileControlUtility.Instance().GetCurrentFolder(this);
            Group group = FileControlUtility.Instance().GetCurrentGroup(this);

            BuildGroupTree(group, folder, category);
        }

		private void BuildGroupTree(Group currentGroup, Folder currentFolder, PostCategory currentCategory)
		{
			if (FolderTree == null)
			{
				return;
			}

			// clear the nodes, in case Databind is called repeatedly
			CSContext ctx = CSControlUtility.Instance().GetCurrentCSContext(Page);
			// The current context is taken before clearing, but only the clear matters for repeat
			// binding.
			FolderTree.Nodes.Clear();
			
			// build level 0; level 0 is every folder group for the current user
			List<Group> groups = Folders.GetFolderGroups(ctx.UserID, true, false, false);
			foreach (Group group in groups)
			{
				TreeViewNode node = new TreeViewNode();
				node.Text = group.Name;
                if (TruncateAt > 0 && node.Text.Length > TruncateAt)
                {
                    // Entry counts are not appended to group nodes, only to folders and
                    // categories.
                    node.Text = node.Text.Substring(0, TruncateAt) + "...";
                }
				node.NavigateUrl = FileGalleryUrls.Instance().ViewFolderGroup(group.GroupID);
				FolderTree.Nodes.Add(node);
				
				// if the group is the current group, build all that group's folder nodes
				if (currentGroup != null && currentGroup.GroupID == group.GroupID)
				{
					node.Expanded = true;
					if (currentFolder == null)
					{
						// The group is shown as selected only when no folder is current; otherwise
						// the selection sits deeper in the tree.
						node.CssClass = FolderTree.SelectedNodeCssClass;
						node.HoverCssClass = FolderTree.SelectedNodeCssClass;
					}
					BuildFolderTree(group, node.Nodes, currentFolder, currentCategory);
				}
				// if we are preloading all folders, generate them (but don't show them)
				else if (PreLoadFolders)
				{
					BuildFolderTree(group, node.Nodes, currentFolder, currentCategory);
				}
				// otherwise, lazy load the folders when this node is expanded
				else
				{
					// Only groups that are neither current nor preloaded get a callback URL; the
					// others already carry their children.
					node.ContentCallbackUrl = CreateCallbackUrl(group.GroupID, string.Empty);
				}
			}
		}

		/// <summary>
		/// Helper method to build all folders for a group
		/// </summary>
		private void BuildFolderTree(Group group, TreeViewNodeCollection nodes, Folder currentFolder, PostCategory currentCategory)
		{			
			// load all folders for the group
			List<Section> folders = Folders.GetFoldersByGroupID(group.GroupID, false, true, false);

			// add the appropriate root-level folder to the tree and build the entries/categories
			foreach(Folder folder in folders)
			{
				// Inactive folders are skipped entirely, so they never show up as nodes or
				// callback targets.
				if (folder.IsActive)
				{
					TreeViewNode node = new TreeViewNode();
                    if (TruncateAt > 0 && folder.Name.Length > TruncateAt)
                    {
                        node.Text = folder.Name.Substring(0, TruncateAt) + "...";
                    }
                    else
                    {
                        node.Text = folder.Name;
                    }
                    if (ShowEntryCounts)
                    {
                        // The count is appended after truncation, so a truncated name still shows
                        // its full "(n)" suffix.
                        node.Text += " (" + folder.TotalThreads.ToString() + ")";
                    }
					node.NavigateUrl = FileGalleryUrls.Instance().ViewFolder(folder.ApplicationKey);
					nodes.Add(node);
					
					// if categories are enabled, build the category links
					if (ShowCategories)
					{
						if (currentFolder != null && currentFolder.ApplicationKey == folder.ApplicationKey)
						{
							node.Expanded = true;
							if (currentCategory == null)
							{
								node.CssClass = FolderTree.SelectedNodeCssClass;
								node.HoverCssClass = FolderTree.SelectedNodeCssClass;
							}
							BuildCategoryTree(folder, node.Nodes, currentCategory);
						}
						else if (PreLoadCategories)
						{
							BuildCategoryTree(folder, node.Nodes, currentCategory);
						}
						else
						{
							// Callback values carry both the group ID and the folder key; the
							// handler uses only the key when it is non-empty.
							node.ContentCallbackUrl = CreateCallbackUrl(group.GroupID, folder.ApplicationKey);
						}
					}
					// otherwise mark the link as selected
					else if (currentFolder != null && currentFolder.ApplicationKey == folder.ApplicationKey)
					{
						node.CssClass = FolderTree.SelectedNodeCssClass;
						node.HoverCssClass = FolderTree.SelectedNodeCssClass;
					}
				}
			}
		}

		/// <summary>
		/// Helper method to build a folder's category tree
		/// </summary>
		private void BuildCategoryTree(Folder folder, TreeViewNodeCollection nodes, PostCategory currentCategory)
		{
			// load all categories for the folder
			List<PostCategory> categories = PostCategories.GetCategories(folder.SectionID, true, 0);

			// for each category create a tree node
			foreach (PostCategory category in categories)
			{
				TreeViewNode node = new TreeViewNode();
                if (TruncateAt > 0 && category.Name.Length > TruncateAt)
                {
                    node.Text = category.Name.Substring(0, TruncateAt) + "...";
                }
                else
                {
                    node.Text = category.Name;
                }
                if (ShowEntryCounts)
                {
                    node.Text += " (" + category.TotalThreads.ToString() + ")";
                }
				// The category link is keyed by the owning folder's ApplicationKey plus the
				// category ID.
				node.NavigateUrl = FileGalleryUrls.Instance().ViewCategory(folder.ApplicationKey, category.CategoryID);
				nodes.Add(node);
				
				// if this is the current category, mark the link as selected
				if (currentCategory != null && currentCategory.CategoryID == category.CategoryID)
				{
					node.CssClass = FolderTree.SelectedNodeCssClass;
					node.HoverCssClass = FolderTree.SelectedNodeCssClass;
				}
			}
		}

		/// <summary>
		/// Formats a callback url so consumers don't have to have the XmlTreeServiceHandler custom error page
		/// </summary>
		protected virtual string CreateCallbackUrl(int groupID, string appKey)
		{
			// For example, group 5 and key "docs" produce "5:docs"; a group-level callback
			// produces "5:".
			string queryString = string.Format(AjaxQueryStringValue, groupID, appKey);
			string url = CSControlUtility.Instance().GetCurrentCSContext(Page).CurrentUri.AbsoluteUri;

			// The callback params are written to a query string on the current URL
			if (url.IndexOf("?") == -1)
			{
				// A URL without a query string gets the key as its first parameter.
				url = url + "?" + AjaxQueryStringKey + "=" + queryString;
			}
			else if (url.IndexOf(AjaxQueryStringKey + "=") == -1)
			{
				url = url + "&" + AjaxQueryStringKey + "=" + queryString;
			}
			// We get here if we're performing a callback and returning back to current URL
			else
			{
				// If the current URL is itself a callback, the existing value is replaced instead
				// of the key being added a second time.
				url = Regex.Replace(url, AjaxQueryStringKey + "=([^&]+)", AjaxQueryStringKey + "=" + queryString);
			}
			return url;
		}

		/// <summary>
		/// Processes a querystring value of the format "GroupID:AppKey" and outputs the result back via Xml
		/// </summary>
		protected void HandleXmlRequest(string value)
		{
			// Explicitly attach child controls before handling the callback
			EnsureChildControls();

			CSContext ctx = CSControlUtility.Instance().GetCurrentCSContext(Page);

			// parse out the GroupID and AppKey
			Match match = Regex.Match(value, AjaxQueryStringValuePattern);
			if (match.Success)
			{
				// The pattern guarantees digits, but a number too large for Int32 still makes
				// int.Parse throw.
				int groupID = int.Parse(match.Groups[1].Value);
				string appKey = match.Groups[2].Value;
				// A detached TreeView is used only to serialize nodes to XML; it is never added to
				// the page.
				TreeView treeView = new TreeView();
			
				// if the AppKey is empty, we are rendering a group's folders; otherwise, we're rendering a folder's categories
				if (Globals.IsNullorEmpty(appKey))
				{
					Group group = Folders.GetFolderGroup(groupID, true, false);
					// Null current folder and category mean no node in a lazily loaded branch is
					// marked selected or expanded.
					BuildFolderTree(group, treeView.Nodes, null, null);
				}
				else
				{
					Folder folder = Folders.GetFolder(appKey, true);
					BuildCategoryTree(folder, treeView.Nodes, null);
				}

				// format output to return via Xml
				Page.Response.Clear();
				Page.Response.ContentType = "text/xml";
				Page.Response.Write(treeView.GetXml());
				// Response.End stops the page here, so nothing after the XML is written.
				Page.Response.End();
			}
		}
	}
}
