namespace CommunityServer.Components
{
	/// <summary>
	/// Summary description for ControlPanelManageView.
	/// </summary>
	public enum ControlPanelManageView
	{
		/// <summary>
		/// The numbers start at 1, so 0 matches no view.
		/// </summary>
		Grid = 1,
		Tree = 2
	}
}
