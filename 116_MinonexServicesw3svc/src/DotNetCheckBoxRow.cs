using System.Web.UI;
using System.Web.UI.WebControls;

namespace Minonex.Services.w3svc {
	/// <summary>
	/// Table row holding a .NET checkbox; clicking the checkbox runs a javascript warning
	/// that can cancel the change.
	/// </summary>
	public class DotNetCheckBoxRow : Minonex.Lib.UI.FormTable.CheckBoxRow {
		public DotNetCheckBoxRow(string id, string label) : base(id, label) {
		}

		public DotNetCheckBoxRow(string id, string label, string pathToImg) : base(id, label, pathToImg) {
		}

		public override void CreateRightEditColumn(TableCell cell) {
			DotNetCheckBox chkbox = new DotNetCheckBox();
			chkbox.ID = this.ID;
			// Returning ShowWarning's result lets a false value cancel the click in the browser,
			// so the checkbox keeps its previous state.
			chkbox.Attributes.Add("onclick", "return ShowWarning(this);");
			cell.Controls.Add(chkbox);
			m_dataControl = chkbox;
		}
	}
}
