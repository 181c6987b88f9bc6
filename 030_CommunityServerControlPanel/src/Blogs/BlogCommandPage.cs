using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Controls;

namespace CommunityServer.ControlPanel.Blogs
{
	/// <summary>
	/// Confirmation page (BlogCommand.aspx) for the BlogCommand whose type name is the "Command" query value.
	/// </summary>
	public class BlogCommandPage : BaseBlogPage
	{
		protected Literal CommandMessage;
		protected System.Web.UI.WebControls.Button OK_Button;
		protected HtmlInputButton Cancel_Button;

		protected override void OnInit(EventArgs e)
		{
			OK_Button.Click += new EventHandler(OK_Button_Click);
			Load += new EventHandler(Page_Load);
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			BlogCommand command = Command();
			OK_Button.Text = command.OK;
			Cancel_Button.Value = command.Cancel;
			Head.AddTitle(command.Title, Context);
			CommandMessage.Text = command.Message(this);
		}

		protected BlogCommand Command()
		{
			return CommandCache<BlogCommand>.Get(Request.QueryString["Command"]);
		}

		void OK_Button_Click(object sender, EventArgs e)
		{
			BlogCommand command = Command();
			command.Action(this);
			command.CloseScript(this);
		}
	}
}
