namespace Minonex.Services.FileManager
{
	// The new folder control's load handler (the other half of the partial class).
	public partial class FoldersControl
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			InitL18NStrings();
			if (!IsPostBack)
			{
				NewFolder.Text = _("MSGID_WVH_3763DA27");
			}
		}
	}
}
