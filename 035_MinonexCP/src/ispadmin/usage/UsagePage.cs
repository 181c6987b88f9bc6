namespace Minonex.CP.ispadmin.usage
{
	using Minonex.Lib.UI;
	using Minonex.CP.Lib;

	/// <summary>The usage report pages: each page adds its report to the page's content (RenderCanvas).</summary>
	public abstract class UsagePage : ISPAdminPage
	{
		protected abstract void RenderCanvas(ref Html html);

		public override void RenderForm()
		{
			Html html = new Html();
			RenderCanvas(ref html);
			SetHtml(html);
		}
	}
}
