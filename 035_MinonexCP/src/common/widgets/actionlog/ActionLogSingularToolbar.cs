namespace Minonex.CP.common.widgets.actionlog
{
	using System;
	using Minonex.Lib.UI;

	/// <summary>Toolbar of an action log list: the search of the log (adsearch.aspx under the given folder, "" for the list's own).</summary>
	public class ActionLogSingularToolbar : IEToolbar
	{
		private string folder;

		public ActionLogSingularToolbar(string folder)
		{
			this.folder = folder;
		}

		protected override void OnInit(EventArgs e)
		{
			AddItem(_("MSGID_391"), folder + "adsearch.aspx", "search");
		}
	}
}
