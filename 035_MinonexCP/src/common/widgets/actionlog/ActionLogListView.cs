namespace Minonex.CP.common.widgets.actionlog
{
	//	define the two different action log widget views
	public enum ActionLogListView { ISPView, SiteView };
}
