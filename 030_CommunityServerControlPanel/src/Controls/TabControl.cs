/*
 * Renders a control-panel tab bar and breadcrumb as HTML built from a tab configuration file.
 * GetTabs deserializes that file into a TabCollection and caches it under its physical path.
 * CreateTabMarkUp walks the top-level tabs and uses GetState to learn whether the selected tab
 * name is that tab, one of its children or a grandchild. From that it emits a primary list, a
 * secondary list for the selected branch, and the breadcrumb from BuildBreadCrumb. PanelTabControl
 * works out the selected tab and the file location from the current request.
 */
namespace CommunityServer.ControlPanel.Controls {
	using System;
	using System.Text;
	using System.Web.UI;
	using System.Web;
	using System.Web.SessionState;

	using CommunityServer.Components;

	public class TabControl : Control {
		private bool _showChildren = true;
		private string _selectedTab = null;
		
		/// <summary>
		/// Gets/Sets the the selected tab.
		/// </summary>
		public virtual string SelectedTab {
			get {
				return _selectedTab;
			}
			set {
				_selectedTab = value;
			}
		}

		/// <summary>
		/// Should this control show children tabs?
		/// </summary>
		public bool ShowChildren {
			get {
				return _showChildren;
			}
			set {
				_showChildren = value;
			}
		}

		private string _fileLocation = null;
		/// <summary>
		/// Gets/Sets where the tab.config file is persisted.
		/// </summary>
		public virtual string FileLocation {
			get {
				if (_fileLocation == null) {
					_fileLocation = "~/admin/tab.config";
				}
				return _fileLocation;
			}
			set {
				_fileLocation = value;
			}
		}


		/// <summary>
		/// Generates the tabs from from the specified file location.
		/// </summary>
		protected TabCollection GetTabs() {
			//get tabs (from cache if possible)
			string path = FileLocation;
			// A path starting with "/" or "~" is treated as virtual and mapped to a physical file;
			// any other path is used as given, and the result is also the cache key.
			if (path.StartsWith("/") || path.StartsWith("~")) {
				//relative path
				path = Context.Server.MapPath(path);
			}

			TabCollection tc = CSCache.Get(path) as TabCollection;
			
			// On a cache miss the file is deserialized and cached with a CacheDependency on the
			// same file, so changing the file evicts the entry and the next call reads it again.
			if (tc == null) {
				tc = (TabCollection)Serializer.ConvertFileToObject(path, typeof (TabCollection));
				CSCache.Max(path, tc, new System.Web.Caching.CacheDependency(path));
			}
			return tc;
		}
		
		/// <summary>
		/// Filter is a comma-separated list of tab names; the child is hidden when any entry equals
		/// SelectedTab ignoring case, e.g. Filter "Posts,Drafts" with SelectedTab "drafts" returns
		/// false.
		/// </summary>
		protected bool IsNotFiltered(Tab child) {
			if (child.Filter == null) {
				return true;
			}
			
			string[] filteredIn = child.Filter.Split(',');
			foreach (string n in filteredIn) {
				if (string.Compare(n, SelectedTab, true) == 0) {
					return false;
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Roles is semicolon-separated; the tab is included if the current user is in any one of
		/// them, and a tab with no roles is always included.
		/// </summary>
		protected bool IncludeLink(Tab t) {
			if (t.HasRoles) {
				string[] roles = t.Roles.Split(';');
				foreach (string r in roles) {
					if (Context.User.IsInRole(r)) {
						return true;
					}
				}
				return false;
			} else {
				return true;
			}
		}

		/// <summary>
		/// A tab without UrlName uses its legacy Href. A tab with UrlName is resolved through the
		/// site URL table, with or without parameters, and only these named URLs get a tab marker
		/// added.
		/// </summary>
		protected string FormatLink(Tab t) {
			string url = null;
			if (t.UrlName == null) {
				//not to worry, this is a legacy href or querystring based
				if (! t.HasHref) {
					// With neither UrlName nor Href the link points back at the current request
					// URL.
					return Context.Request.Url.ToString();
				}

				if (t.HasQueryString) {
					// Href acts as a format string: '^' becomes '&' and {0} takes the URL-encoded
					// request query value named by QueryString, e.g. "x.aspx?id={0}^a=1" with id=5
					// gives "x.aspx?id=5&a=1".
					url = string.Format(t.Href.Replace('^', '&'), HttpUtility.UrlEncode(Context.Request.QueryString[t.QueryString]));
				} else {
					url = t.Href;
				}
			} else if (! t.HasParameters) {
				//no parameters have been specified
				url = RegisterSelectedTab(t, FormatUrl(t.UrlName));
			} else {
				url = RegisterSelectedTab(t, FormatUrl(t.UrlName, t.UrlParameters));
			}

			return ResolveUrl(url);
		}
		
		/// <summary>
		/// Helper Method to look up the <paramref>UrlName</paramref>.
		/// </summary>
		protected string FormatUrl(string name) {
			return Globals.GetSiteUrls().UrlData.FormatUrl(name);
		}

		/// <summary>
		/// Helper Method to look up the <paramref>UrlName</paramref>.
		/// </summary>
		protected string FormatUrl(string name, params object[] parameters) {
			return Globals.GetSiteUrls().UrlData.FormatUrl(name, parameters);
		}

		/// <summary>
		/// Appends tab=Name with '?' or '&amp;' depending on whether a query string exists, e.g.
		/// "a.aspx" gives "a.aspx?tab=Posts" and "a.aspx?x=1" gives "a.aspx?x=1&amp;tab=Posts".
		/// </summary>
		protected string RegisterSelectedTab(Tab t, string url) {
			//allow the url itself to specify the tab
			if (url.ToLower().IndexOf("tab=") > 0) {
				return url;
			}
			
			if (url.IndexOf('?') < 0) {
				return url + "?tab=" + t.Name;
			} else {
				return url + "&tab=" + t.Name;
			}
		}
		
		/// <summary>
		/// Literal Text wins; otherwise ResourceName is looked up in the control-panel resources,
		/// or in ResourceFile when one is named.
		/// </summary>
		protected virtual string GetText(Tab t) {
			if (t.HasText) {
				return t.Text;
			} else {
				if (Globals.IsNullorEmpty(t.ResourceFile)) {
					return ControlPanel.Components.ResourceManager.GetString(t.ResourceName);
				}
				return CommunityServer.Components.ResourceManager.GetString(t.ResourceName, t.ResourceFile);
			}
		}

		protected enum SelectedState {Not, Parent, Child, ChildChild};

		/// <summary>
		/// Matches case-insensitively with the invariant culture, checking the tab, then each
		/// child, then that child's children, and returns the first match; deeper levels are never
		/// searched.
		/// </summary>
		private SelectedState GetState(Tab t) {
			if (string.Compare(t.Name, SelectedTab, true, System.Globalization.CultureInfo.InvariantCulture) == 0) {		
				return SelectedState.Parent;
			}else if (t.HasChildren) {
				foreach (Tab child in t.Children) {
					if (string.Compare(child.Name, SelectedTab, true, System.Globalization.CultureInfo.InvariantCulture) == 0) {
						return SelectedState.Child;
					}else if (child.HasChildren) {
						foreach (Tab childchild in child.Children) {
							if (string.Compare(childchild.Name, SelectedTab, true, System.Globalization.CultureInfo.InvariantCulture) == 0) {
								return SelectedState.ChildChild;
							}
						}
					}
				}
			}
			return SelectedState.Not;
		}

		protected string CreateTabMarkUp() {
			TabCollection tc = GetTabs();
						
			StringBuilder sb = new StringBuilder();
				
			sb.Append("<ul id=\"primary\">");
			SelectedState state;
			foreach (Tab t in tc.Tabs) {
				// Top-level tabs are filtered by Tab.IsValid, while children use Enabled,
				// IncludeLink and IsNotFiltered instead.
				if (t.IsValid(Context)) {
					
					state = GetState(t);

					if (state == SelectedState.Not) { 
						sb.AppendFormat("<li><a href=\"{0}\">{1}</a></li>", FormatLink(t), GetText(t));
						
				} else {
						// Any tab whose branch holds the selection, at whatever depth, is marked
						// selectedtab and gets its children listed when ShowChildren is on.
						sb.AppendFormat("<li><a class=\"selectedtab\" href=\"{0}\">{1}</a>", FormatLink(t), GetText(t));
					
					if (ShowChildren && t.HasChildren) {
						sb.Append("<ul id=\"secondary\">");
							foreach (Tab child in t.Children) {
								if (child.Enabled && IncludeLink(child) && IsNotFiltered(child)) {
									sb.Append("<li>");
									sb.AppendFormat("<a href=\"{0}\">{1}</a>", FormatLink(child), GetText(child));
									sb.Append("</li>");
								}
							}
						sb.Append("</ul>");
					}
				}
				
			}
			}
			sb.Append("</ul>");

			BuildBreadCrumb(sb, tc);

			return sb.ToString();
		}

		/// <summary>
		/// Cases per top-level tab: Not shows the root tab as "You are here"; Parent shows the tab
		/// unless it is the root; Child shows the tab and the selected child; ChildChild shows tab
		/// &gt;&gt; middle &gt;&gt; selected grandchild. Link text comes from Text directly, not
		/// GetText.
		/// </summary>
		protected virtual void BuildBreadCrumb(StringBuilder sb, TabCollection tc) {
			sb.Append("<div id=\"bread\">");

				foreach (Tab t in tc.Tabs) {
				if (t.Enabled && IncludeLink(t)) {
						SelectedState state = GetState(t);

					switch (state) {
						case SelectedState.Not:
							if (t.IsRoot) {
								sb.AppendFormat("You are here: <a href=\"{0}\">{1}</a>  ", FormatLink(t), t.Text);
							}
							break;
						case SelectedState.Parent:
							if (!t.IsRoot) {
								sb.AppendFormat("<a href=\"{0}\">{1}</a> ", FormatLink(t), t.Text);
							}
							break;
						case SelectedState.Child:
										   
							sb.AppendFormat("<a href=\"{0}\">{1}</a>  ", FormatLink(t), t.Text);
						   
							if (t.HasChildren) {					
								//look for the selected tab
								foreach (Tab child in t.Children) {
									if (string.Compare(child.Name, SelectedTab, true, System.Globalization.CultureInfo.InvariantCulture) == 0) {
										sb.AppendFormat("<a href=\"{0}\">{1}</a>", FormatLink(child), child.Text);
									}
								}
							}
							break;
						case SelectedState.ChildChild:
							foreach (Tab middle in t.Children) {
								if (middle.HasChildren) {
									foreach (Tab end in middle.Children) {
										if (string.Compare(end.Name, SelectedTab, true, System.Globalization.CultureInfo.InvariantCulture) == 0) {
											sb.AppendFormat("<a href=\"{0}\">{1}</a> >> ", FormatLink(t), t.Text);
											sb.AppendFormat("<a href=\"{0}\">{1}</a> >> ", FormatLink(middle), middle.Text);
											sb.AppendFormat("<a href=\"{0}\">{1}</a>", FormatLink(end), end.Text);
										}
									}
								}
							}
									break;
							}
				}
					
			}
			sb.Append("</div>");
		}
		
		/// <summary>
		/// Markup already held in ViewState under "Tabs" is written as is; otherwise it is built
		/// and stored there.
		/// </summary>
		protected override void Render(HtmlTextWriter writer) {
			string markUp = ViewState["Tabs"] as string;
			if (markUp == null) { 
				markUp =  CreateTabMarkUp();
				ViewState["Tabs"] = markUp;
			}
			writer.WriteLine(markUp);	
		}
	}


	public class PanelTabControl : TabControl {
		public PanelTabControl() {}

		protected override string GetText(Tab t) {
			if (t.HasText) {
				return t.Text;
			} else {
				if (Globals.IsNullorEmpty(t.ResourceFile)) {
					return ControlPanel.Components.ResourceManager.GetString(t.ResourceName);
				}
				return CommunityServer.Components.ResourceManager.GetString(t.ResourceName, t.ResourceFile);
			}
		}

		public override string SelectedTab {
			get {
				// Falls back first to the "tab" query value and then to the first root tab in the
				// configuration; the resolved name is stored in the base field so later reads skip
				// these lookups.
				if (Globals.IsNullorEmpty(base.SelectedTab)) {
					//check the request
					base.SelectedTab = Context.Request.QueryString["tab"];
				}

				//if still a null;
				if (Globals.IsNullorEmpty(base.SelectedTab)) {
					//get the root tab if possible
					foreach (Tab t in GetTabs().Tabs) {
						if (t.IsRoot) {
							base.SelectedTab = t.Name;
							break;
						}
					}
				}

				return base.SelectedTab;
			}
			set {
				base.SelectedTab = value;
			}
		}

		/// <summary>
		/// Starts in the directory of the requested page and climbs parent directories until one
		/// contains FileName; the search runs again on every read.
		/// </summary>
		public override string FileLocation {
			get {
				string fullRequestPath = Context.Server.MapPath(Context.Request.Path);

				//look for tab configuration
				System.IO.DirectoryInfo di = new System.IO.FileInfo(fullRequestPath).Directory;
				fullRequestPath = System.IO.Path.Combine(di.FullName, FileName);
				while (! System.IO.File.Exists(fullRequestPath)) {
					di = di.Parent;
					fullRequestPath = System.IO.Path.Combine(di.FullName, FileName);
				}
				return fullRequestPath;
			}
			set {
				base.FileLocation = value;
			}
		}

		/// <summary>
		/// Kept in ViewState so a name set in markup or code survives postback; defaults to
		/// "tabs.config".
		/// </summary>
		public string FileName {
			get {
				object fileName = ViewState["FileName"];
				if (fileName != null) {
					return (string)fileName;
				}

				//default
				return "tabs.config";
			}
			set {
				ViewState["FileName"] = value;
			}
		}
	}
}
