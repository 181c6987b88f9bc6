/*
 * Builds the header strip for the login pages from two absolutely positioned images, a logo and a
 * banner, chosen by the logged-in user's role. CreateChildControls reads the role through the
 * memoized Login property, then asks _getLogo for the logo URL and its side and _getBannerFile for
 * the banner URL. ispadmin uses fixed files under the application path, and the other listed roles
 * take both from BrandingHelper. With no login nothing is rendered, and any exception while
 * building is shown as HTML-encoded error text in place of the images.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.CP.Lib;
using Minonex.CP.services;
using Minonex.Lib.UI;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.CP.common
{
	/// <summary>
	/// Banner Page
	/// this is the header component for the login pages.
	/// </summary>
	public class BannerPage: Page
	{
		/// <summary>
		/// Cached login for this page instance, filled on the first read of Login.
		/// </summary>
		private LoginInfo	_login;

		/// <summary>
		/// CreateChildControls
		/// Renders the banner depending on the logged in user.
		///  
		/// </summary>
		protected override void CreateChildControls()
		{
			Image logoImage;
			Image bannerImage;
			String[] bg;
			try
			{
				// With no provisioning engine Login is null, so the banner stays empty.
				if (null == Login)
				{
					return;
				}
                logoImage = new Image();
                bg=_getLogo();
				logoImage.ImageUrl = bg[0];
                logoImage.Style.Add("POSITION", "absolute");

                // The side sets both images: "right" puts the logo at 775px and the banner at 0px,
                // while anything else puts the logo at 0px and the banner at 157px beside it. The
                // match is case-sensitive, and a role missing from _getLogo's switch leaves the
                // side null, so this call throws and ends in the catch below.
                if(bg[1].Equals("right"))
                    logoImage.Style.Add("LEFT", "775px");
                else
                    logoImage.Style.Add("LEFT", "0px");
                
                logoImage.Style.Add("TOP", "0px");
                this.Controls.Add(logoImage);

                bannerImage = new Image();
                bannerImage.ImageUrl = _getBannerFile();
				bannerImage.Style.Add("POSITION", "absolute");
				if(bg[1].Equals("right"))
                    bannerImage.Style.Add("LEFT", "0px");
                else
                    bannerImage.Style.Add("LEFT", "157px");
                
 				bannerImage.Style.Add("TOP", "0px");
 				
				this.Controls.Add(bannerImage);

			}

			catch (Exception e)
			{
				// The message is encoded so exception text cannot add markup to the page.
				string s = string.Format("Error: {0}", HtmlUtil.Encode(e.Message));
				this.Controls.Add(new LiteralControl(s));
			}

		}

		/// <summary>
		/// A role other than the four listed leaves source null, so the banner image gets no URL.
		/// </summary>
		private string _getBannerFile()
		{
				string source = null;
				String[] svcComponents = new String[1];
				switch (Login.role)
				{
					case LoginRole.ispadmin:
		    				source = Globals.ApplicationPath + "/brandingfiles/isp/wwp_ispadmin.gif";
						break;
					case LoginRole.reseller:
						source = BrandingHelper.getInstance().GetBrandingFile(svcComponents, "ResellerBanner");
						break;
					case LoginRole.organization:
						source = BrandingHelper.getInstance().GetBrandingFile(svcComponents, "OrganizationBanner");
						break;
					case LoginRole.user:
						source = BrandingHelper.getInstance().GetBrandingFile(svcComponents, "UserBanner");
						break;
				}
				return source;
		}
			
			
		private String[] _getLogo()
		{
				String[] bg = new String[2];
				switch (Login.role)
				{
					case LoginRole.ispadmin:
		    			bg[0]= Globals.ApplicationPath + "/brandingfiles/isp/wwp_logo.gif";
		    			bg[1]= "left";
						break;
					case LoginRole.reseller:
						bg[0] = BrandingHelper.getInstance().GetBrandingFile(bg, "ResellerLogo");
						bg[1] = BrandingHelper.getInstance().getLogoPosition("ResellerLogo");
						break;
					case LoginRole.organization:
						bg[0] = BrandingHelper.getInstance().GetBrandingFile(bg, "OrganizationLogo");
						bg[1] = BrandingHelper.getInstance().getLogoPosition("OrganizationLogo");
						break;
					case LoginRole.user:
						bg[0] = BrandingHelper.getInstance().GetBrandingFile(bg, "UserLogo");
						bg[1] = BrandingHelper.getInstance().getLogoPosition("UserLogo");
						break;
				}
				return bg;
		}

		protected LoginInfo Login
		{
			get
			{
				// memoize _login so that we don't call ::Login unnecessarily
				if (_login == null)
				{
					IProvEngineConn provEngine =
						ConnectionManager.CurrentProvEngine();
					if( provEngine == null )
						return null;
					_login = provEngine.Login;
				}
				return _login;
			}
		}
	}	//	End of class

}	//	End of namespace
