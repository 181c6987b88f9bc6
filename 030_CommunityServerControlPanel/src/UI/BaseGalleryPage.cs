/*
 * Resolves the current gallery in OnInit, from the SectionID query value or else the gallery
 * cookie, and caches it in _gallery; Authorize reuses it for the post-permission check. A gallery
 * found through the query value renews the cookie for 30 days. The resolved id is written back to
 * the context's query values, so later code sees it even when it came from the cookie.
 */
using System;
using System.Web;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Galleries.Components;

namespace CommunityServer.ControlPanel.UI
{
	/// <summary>
	/// Base of the photo gallery pages: the gallery comes from the SectionID query value, else from
	/// the user's gallery cookie, else the user picks one on switch.aspx; the user needs the right to post in it.
	/// </summary>
	public class BaseGalleryPage : PanelPage
	{
		private Gallery _gallery;

		protected override void Authorize()
		{
			base.Authorize();

			// Returns the cached gallery when one was already resolved; a missing gallery skips
			// the check.
			Gallery g = GalleryLookUp();
			if (g != null)
				Permissions.AccessCheck(g, Permission.Post, CSContext.Current.User);

			SetLocation();
		}

		public void SetCookie(Gallery gallery)
		{
			if (gallery == null)
				return;

			CSContext context = CSContext.Current;
			// An incoming cookie is reused, so any other values it carries go back out with the
			// new GalleryID.
			HttpCookie ck = context.Context.Request.Cookies[CreateApplicationCookieName(context, "gallery")];
			if (ck == null)
				ck = new HttpCookie(CreateApplicationCookieName(context, "gallery"));
			ck.Values["GalleryID"] = gallery.SectionID.ToString();
			ck.Expires = DateTime.Now.AddDays(30);
			context.Context.Response.Cookies.Add(ck);
		}

		protected virtual Gallery GalleryLookUp()
		{
			// A null result is not cached, so each call repeats the lookup until a gallery is
			// found.
			if (_gallery == null)
			{
				CSContext context = CSContext.Current;

				if (context.GetIntFromQueryString("SectionID", -1) > 0)
				{
					_gallery = CommunityServer.Galleries.Galleries.GetGallery(context.GetIntFromQueryString("SectionID", -1));
					SetCookie(_gallery);
				}
				else
				{
					HttpCookie ck = context.Context.Request.Cookies[CreateApplicationCookieName(context, "gallery")];
					// This cookie path does not renew the cookie's expiry.
					if (ck != null && !Globals.IsNullorEmpty(ck.Values["GalleryID"]))
						_gallery = CommunityServer.Galleries.Galleries.GetGallery(Globals.SafeInt(ck.Values["GalleryID"], -1));
				}

				// switch.aspx itself is exempt, so that the page where the user picks a gallery
				// does not redirect to itself.
				if (_gallery == null && !Request.RawUrl.ToLower().Contains("switch.aspx"))
					Response.Redirect("switch.aspx");
			}
			return _gallery;
		}

		public Gallery CurrentGallery
		{
			get { return _gallery; }
		}

		protected override void OnInit(EventArgs e)
		{
			CSContext.Current.ApplicationType = ApplicationType.Gallery;

			GalleryLookUp();
			if (CurrentGallery != null)
				CSContext.Current.QueryString["SectionID"] = CurrentGallery.SectionID.ToString();

			base.OnInit(e);
		}
	}
}
