namespace Minonex.Services.FileManager
{
	// The new file control's load handler (the other half of the partial class).
	public partial class NewFileControl
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			this.InitL18NStrings();
		}
	}
}
