/*
 * A text-box form row for short names that caps input at 14 characters and adds a regex validator
 * after the base validators.
 */
namespace Minonex.CP.common.widgets {
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Minonex.Lib.UI.FormTable;
	using Minonex.WVH;

	public class ShortNameRow : TextBoxRow{

		public ShortNameRow(string id, string label) : this(id, label, 0) {
		}

		public ShortNameRow(string id, string label, FormTableFlags flags) : 
			base(id, label, flags){}

		public override void CreateRightEditColumn(TableCell cell) {
			base.CreateRightEditColumn(cell);
			
			TextBox nameBox = (TextBox)this.m_dataControl;
			
			nameBox.MaxLength = 14;
		}

		
		protected override void AddValidators(TableCell cell, Control text_control) {
			string regex = "[a-zA-Z0-9-_.-]+";

			// The base validators go into the cell first, so the regex validator follows them
			// among the cell's controls.
			base.AddValidators(cell, text_control);

			string msg = _("MSGID_129F70B4");
			RegexValidator val = new RegexValidator(text_control, regex, msg);
			val.ValidationExpression = regex;
			cell.Controls.Add(val);
		}
	}
}
