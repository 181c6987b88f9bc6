namespace Minonex.CP.siteadmin.summary
{
	using System;
	using Minonex.Lib.UI;

	/// <summary>
	/// This class defines the toolbar used for datagrids.
	/// </summary>
	public class DownloadSingularToolbar : IEToolbar
	{
		/// <summary>
		///
		/// OnInit:
		///   Overriden method that initializes the toolbar.
		///
		/// Parameters:
		///   e : contains event data
		///
		/// Return value: none
		///
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			// The single link points to csvreport.aspx relative to this page, so the toolbar only
			// works from pages beside that report.
			IToolbarItem Item = new ToolbarLink(_("MSGID_181"), "csvreport.aspx");
			base.AddItem(Item);
		} // End function OnInit
	} // End class DownloadSingularToolbar
}
