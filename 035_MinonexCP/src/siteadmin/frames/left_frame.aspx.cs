namespace Minonex.CP.siteadmin.frames
{
	using System.Web.UI.HtmlControls;

	using Minonex.Lib.UI;
	using Minonex.Lib.UI.Layout;
	
	using Minonex.CP.Lib;
	using Minonex.CP.Lib.Pages;

	/// <summary>
	/// Renders the left navigation frame of site admin. It keeps only the login info and task boxes
	/// of the two-column frame, hides every other region, and renders an empty body.
	/// </summary>
	public class left_frame : SiteAdminPage
	{
		protected override void PrepareFrame(IBasePageFrame frame, Html html)
		{
			TwoColumnPageFrame f = frame as TwoColumnPageFrame;

			PrepareLoginInfo(f.Login);
			f.Favorites.Visible = false;

			PrepareTaskboxes(f.TaskBoxes);
			f.Banner.Visible = false;
			f.TopNavigation.Visible = false;
			f.TopNavigationFiller.Visible = false;
			f.Content.Visible = false;
			f.Footer.Visible = false;

		}

		public override void RenderForm() 
		{
			Minonex.Lib.UI.Html html;

			html = new Minonex.Lib.UI.Html();
			
			SetHtml(html);
		}

		/// <summary>
		/// Links in this frame target the whole window, so they replace the full frameset.
		/// </summary>
		protected override string DefaultTarget
		{
			get { return "_top"; }
		}

		protected override void PrepareBannerCanvas(System.Web.UI.WebControls.Panel parent)
		{
		}

		protected override void PrepareTopNavigation(System.Web.UI.WebControls.Panel parent)
		{
		}
	}//class left_frame 
}//namespace Minonex.CP.siteadmin.frames
