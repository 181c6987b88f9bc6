using System;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.WVH;
using Minonex.CP.Lib;

namespace Minonex.CP.ispadmin.Skins
{
	/// <summary>
	/// The skins list (list.aspx, where Add.aspx returns): SkinList over SkinListData; edit opens Add.aspx
	/// with the skin, remove deletes it with the engine, the apply links go to ApplySkin.aspx.
	/// </summary>
	public class list : ISPAdminPage
	{
		public override void RenderForm()
		{
			Html h = new Html();
			SkinList skins = new SkinList();
			HelpId = "appliance_skins";
			skins.DataSource = new SkinListData();
			skins.GlobalActions.Add(new ToolbarLink(_("MSGID_1EACE97"), "Add.aspx?ID=0"));
			skins.Command += new CommandEventHandler(List_Command);
			h += skins;
			SetHtml(h);
		}

		private void List_Command(object sender, CommandEventArgs e)
		{
			if (e.CommandName == "edit")
				Response.Redirect("Add.aspx?ID=" + e.CommandArgument);
			else if (e.CommandName == "remove")
			{
				try
				{
					ProvEngine.DeleteSkin((string)e.CommandArgument);
					Response.Redirect("list.aspx", false);
				}
				catch (SkinIsDefaultException)
				{
					SetErrorMessage(_("MSGID_100E"));
				}
				catch (Exception ex)
				{
					SetErrorMessage(ex.Message);
				}
			}
		}
	}
}
