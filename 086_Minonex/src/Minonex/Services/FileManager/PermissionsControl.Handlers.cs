using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Minonex.Services.FileManager
{
	// The permissions table's load handler and row builder (the other half of the partial class).
	public partial class PermissionTableControl
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			this.InitL18NStrings();
			if (!IsPostBack)
			{
				this.PopulateTable();
			}
			else
			{
				// The check boxes are made in code: make them again so the posted choices reach them.
				this.CreateRemoteObject();
				this.CreateControls();
			}
		}

		/// <summary>
		/// One user's row: the name shown and four check boxes (read, write, execute, full control) with
		/// the ids ApplyPermissions reads them by; the user's account is kept for the post back.
		/// </summary>
		private void AddRow(string name, string displayName, bool read, bool write, bool execute, bool fullControl)
		{
			int i = this.rowCount++;
			this.ViewState["acluser" + i] = name;

			this.ACLPanel.Controls.Add(new LiteralControl("<tr><td>" + HttpUtility.HtmlEncode(displayName) + "</td>"));
			AddCheckBox("aclr" + i, read);
			AddCheckBox("aclw" + i, write);
			AddCheckBox("aclx" + i, execute);
			AddCheckBox("aclf" + i, fullControl);
			this.ACLPanel.Controls.Add(new LiteralControl("</tr>"));
		}

		private void AddCheckBox(string id, bool value)
		{
			CheckBox box = new CheckBox();
			box.ID = id;
			box.Checked = value;
			this.ACLPanel.Controls.Add(new LiteralControl("<td>"));
			this.ACLPanel.Controls.Add(box);
			this.ACLPanel.Controls.Add(new LiteralControl("</td>"));
		}
	}
}
