/*
 * Base page for media gallery control panel screens that finds the managed gallery and caches it
 * in _mediaGallery. OnInit marks the application as MediaGallery, runs the lookup and copies the
 * resolved ID into the SectionID query value before base initialization. Authorize reuses the
 * cached gallery for its permission check. The lookup tries the SectionID query value, then the
 * App query value, then a remembered cookie, then the only gallery the user can post to, and
 * finally redirects to switch.aspx.
 */
using System;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.Components;
using System.Collections.Generic;
using CommunityServerWeb.ControlPanel.UI;
using System.Web;
using SectionQuery = CommunityServer.Components.SectionQuery;

namespace CommunityServer.ControlPanel.UI
{
	public class BaseMediaGalleryPage : PanelPage
	{
        public BaseMediaGalleryPage()
		{
			CSControlUtility.SetPageContext(new CPMediaGalleryPageContext(this));
		}
		
		protected override void Authorize()
		{
			base.Authorize();

			MediaGallery mg = MediaGalleryLookUp();

			// With no gallery resolved, the create-posts check is skipped, so only the base
			// authorization applies.
			if (mg != null)
            {
                // This checks that the user has CreatePosts access to the MEDIA Gallery. 
				Permissions.AccessCheck(mg, MediaGallery.Permission_CreatePosts, CSContext.Current.User);
            }

			SetLocation();
		}

		/// <summary>
		/// This sets the Cookie for the specific media gallery.
		/// </summary>
		public void SetCookie(MediaGallery mediaGallery)
		{
			if(mediaGallery == null)
				return;
			
			CSContext context = CSContext.Current;

			HttpCookie ck = context.Context.Request.Cookies[CreateApplicationCookieName(context, "mediagallery")];
			if(ck == null)
				ck = new HttpCookie(CreateApplicationCookieName(context, "mediagallery"));
			// The cookie stores the gallery's section ID for 30 days, and the cookie branch of
			// MediaGalleryLookUp parses that value back.
			ck.Values["MediaGalleryID"] = mediaGallery.SectionID.ToString();
			ck.Expires = System.DateTime.Now.AddDays( 30 );
			context.Context.Response.Cookies.Add(ck);
		}

		private MediaGallery _mediaGallery;
		protected virtual MediaGallery MediaGalleryLookUp()
		{
			if (_mediaGallery == null)
			{
				CSContext context = CSContext.Current;

				//make sure we grab switch if coming here
				if (context.GetIntFromQueryString("SectionID", -1) > 0)
				{
					_mediaGallery = CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGallery(context.GetIntFromQueryString("SectionID", -1), true);
					SetCookie(_mediaGallery);
				}
				else if (!Globals.IsNullorEmpty(context.QueryString["App"]))
				{
					_mediaGallery = CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGallery(context.QueryString["App"], true);
					SetCookie(_mediaGallery);
				}
				else
				{
						//then do cookie check
						HttpCookie ck = context.Context.Request.Cookies[CreateApplicationCookieName(context, "mediagallery")];
						if(ck != null && !Globals.IsNullorEmpty(ck.Values["MediaGalleryID"]))
						{
							int mediaGalleryID = int.Parse(ck.Values["MediaGalleryID"]);
							try
							{
								_mediaGallery = CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGallery(mediaGalleryID, true);
							}
							catch{}
						}
				}
				
				if(_mediaGallery == null)
				{
						List<Section> mediaGalleryCol = null;

						// Galleries are listed for automatic selection only while fewer than 50
						// exist. Application administrators bypass permissions, and others need
						// create-posts permission. A gallery is chosen only if exactly one comes
						// back.
						if (ApplicationSet.Applications[ApplicationType.MediaGallery].SectionCount < 50)
						{
						SectionQuery sectionQuery = new SectionQuery();
						sectionQuery.ApplicationType = ApplicationType.MediaGallery;
						sectionQuery.OnlyPublic = false;
						sectionQuery.PageSize = int.MaxValue;
						sectionQuery.IgnoreLanguageFilter = true;

						if (ApplicationSet.Applications[sectionQuery.ApplicationType].IsApplicationAdministrator())
						{
							sectionQuery.IgnorePermissions = true;
						}
						else
						{
							sectionQuery.Permission = MediaGallery.Permission_CreatePosts;
						}

						PagedSet<MediaGallery> blogs = CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGalleries(sectionQuery, CSContext.Current, true, false);
						mediaGalleryCol = new List<Section>();
						foreach (MediaGallery w in blogs.Items)
						{
							mediaGalleryCol.Add(w);
						}
						}

						if (mediaGalleryCol != null && mediaGalleryCol.Count == 1)
						{
							_mediaGallery = mediaGalleryCol[0] as MediaGallery;
							SetCookie(_mediaGallery);
						}
				}

				// The RawUrl check stops switch.aspx from redirecting to itself when no gallery is
				// known.
				if(_mediaGallery == null && !this.Request.RawUrl.Contains("switch.aspx"))
					Response.Redirect("switch.aspx");
			}

			return _mediaGallery;
        }

        public MediaGallery CurrentMediaGallery
        {
            get { return _mediaGallery; }
        }

        /// <summary>The current gallery's post named by the PostID query value, or null.</summary>
        public MediaGalleryPost CurrentPost
        {
            get
            {
                int postID = CSContext.Current.GetIntFromQueryString("PostID", -1);
                // PostID defaults to -1, so a missing, zero or negative value, or no resolved
                // gallery, yields null without a lookup. GetMediaGalleryPost is called on every
                // read of this property.
                return _mediaGallery == null || postID < 1 ? null : MediaGalleryPosts.GetMediaGalleryPost(_mediaGallery.SectionID, postID);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            CSContext.Current.ApplicationType = ApplicationType.MediaGallery;

            MediaGalleryLookUp();

            if (CurrentMediaGallery != null)
                CSContext.Current.QueryString["SectionID"] = CurrentMediaGallery.SectionID.ToString();


            base.OnInit(e);
        }
	}
}
