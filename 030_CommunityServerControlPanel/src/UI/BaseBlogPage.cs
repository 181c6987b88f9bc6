/*
 * Base page for blog control panel screens that finds the managed weblog once per page and caches
 * it in _weblog. OnInit runs the lookup before base initialization, and Authorize checks write
 * permission on that same weblog. The lookup tries the SectionID query value first, then a
 * remembered cookie, then the only blog the user can write to, and otherwise redirects to
 * switch.aspx.
 */
using System;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServerWeb.ControlPanel.UI;
using System.Web;
using System.Collections.Generic;
using SectionQuery = CommunityServer.Components.SectionQuery;

namespace CommunityServer.ControlPanel.UI
{
	public class BaseBlogPage : PanelPage
	{
        public BaseBlogPage()
		{
			CSControlUtility.SetPageContext(new CPBlogPageContext(this));
		}
		
		protected override void Authorize()
		{
			base.Authorize();

			Weblog w = WeblogLookUp(true);

			Permissions.AccessCheck(w, Weblogs.PermissionWriteID, CSContext.Current.User);
			SetLocation();
		}

		/// <summary>
		/// This sets the Cookie for the specific BloggId.
		/// </summary>
		public void SetCookie(Weblog w)
		{
			if(w == null)
				return;
			
			CSContext context = CSContext.Current;

			HttpCookie ck = context.Context.Request.Cookies[CreateApplicationCookieName(context, "weblog")];
			if(ck == null)
				ck = new HttpCookie(CreateApplicationCookieName(context, "weblog"));
			// Stores the section ID for 30 days under an application-specific cookie name, reusing
			// the request's cookie if present. Later requests without SectionID then return to the
			// same blog.
			ck.Values["BlogID"] = w.SectionID.ToString();
			ck.Expires = System.DateTime.Now.AddDays( 30 );
			context.Context.Response.Cookies.Add(ck);
		}

		private Weblog _weblog;
		protected virtual Weblog WeblogLookUp(bool useCache)
		{
			// Once set, the cached weblog is returned even when useCache differs, which is why
			// RefreshCurrentWeblog clears the field before looking up again.
			if (_weblog == null)
			{
				CSContext context = CSContext.Current;

				//make sure we grab switch if coming here
				if (context.GetIntFromQueryString("SectionID", -1) > 0)
				{
					_weblog = Weblogs.GetWeblog(context.GetIntFromQueryString("SectionID", -1), useCache, false);
					SetCookie(_weblog);
				}
				else
				{
						//then do cookie check
						HttpCookie ck = context.Context.Request.Cookies[CreateApplicationCookieName(context, "weblog")];
						if(ck != null && !Globals.IsNullorEmpty(ck.Values["BlogID"]))
						{
							int blogID = int.Parse(ck.Values["BlogID"]);
							try
							{
								// A blog ID from the cookie that fails to load is ignored by the
								// empty catch, leaving the fallback below to decide.
								_weblog = Weblogs.GetWeblog(blogID, useCache, false);
							}
							catch{}
						}
				}
				
				if (_weblog == null)
				{
						List<Section> blogCol = null;

						// The fallback list is built only while fewer than 50 blogs exist: with 49
						// they are fetched, with 50 none are. Administrators get every blog and
						// others only those they can write to. A blog is chosen only if exactly
						// one comes back.
						if (ApplicationSet.Applications[ApplicationType.Blog].SectionCount < 50)
						{
						SectionQuery sectionQuery = new SectionQuery();
						sectionQuery.ApplicationType = ApplicationType.Blog;
						sectionQuery.OnlyPublic = false;
						sectionQuery.PageSize = int.MaxValue;
						sectionQuery.IgnoreLanguageFilter = true;

						if (ApplicationSet.Applications[sectionQuery.ApplicationType].IsApplicationAdministrator())
						{
							sectionQuery.IgnorePermissions = true;
						}
						else
						{
							sectionQuery.Permission = CommunityServer.Blogs.Components.Weblogs.PermissionWriteID;
						}

						PagedSet<Weblog> blogs = Weblogs.GetWeblogs(sectionQuery, CSContext.Current, true, false);
						blogCol = new List<Section>();
						foreach (Weblog w in blogs.Items)
						{
							blogCol.Add(w);
						}
						}

						if (blogCol != null && blogCol.Count == 1)
						{
							_weblog = blogCol[0] as Weblog;
							SetCookie(_weblog);
						}
				}

				if(_weblog == null && !this.Request.RawUrl.Contains("switch.aspx"))
					Response.Redirect("switch.aspx");
			}

			return _weblog;
		}

		public Weblog CurrentWeblog
		{
			get	{return _weblog;}
		}

		protected void RefreshCurrentWeblog()
		{
			_weblog = null;
			WeblogLookUp(false);
		}

		public CommunityServer.Blogs.Components.BlogPostType FetchBlogPostType
		{
			get
			{
				string BPt = Request.QueryString["BPT"];
				
				// A missing or empty BPT value means an ordinary blog post; otherwise the number
				// is cast to BlogPostType.
				if(Globals.IsNullorEmpty(BPt))
					return CommunityServer.Blogs.Components.BlogPostType.BlogPost;
				else
				{
					return (CommunityServer.Blogs.Components.BlogPostType) int.Parse(BPt);	
				}

			}
		}

		protected override void OnInit(EventArgs e)
		{
			CSContext.Current.ApplicationType = ApplicationType.Blog;

			WeblogLookUp(true);

			// Writes the resolved ID back into the context query string, so code reading SectionID
			// also sees a weblog found by cookie or fallback.
			if (CurrentWeblog != null)
				CSContext.Current.QueryString["SectionID"] = CurrentWeblog.SectionID.ToString();


			base.OnInit(e);
		}
	}
}
