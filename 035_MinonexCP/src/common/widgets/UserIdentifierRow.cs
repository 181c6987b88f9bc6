/*
 * A username row whose length limit depends on a short-name length, so the two together fit in 19
 * characters. Validation throws on over-long or dot-leading text before any validator is added.
 */
namespace Minonex.CP.common.widgets {
	using System;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Minonex.Lib.UI.FormTable;
	using Minonex.WVH;

	public class UserIdentifierRow : UsernameRow {		

		int allowedLength;

		public UserIdentifierRow(string id, string label, FormTableFlags flags, int shortnameLength) : 
			base(id, label, flags){
				// For example, a shortnameLength of 14 leaves 5 characters for the identifier.
				allowedLength = 19 - shortnameLength;
		}

		public override void CreateRightEditColumn(TableCell cell) {
			base.CreateRightEditColumn(cell);
			
			TextBox nameBox = (TextBox)this.m_dataControl;
			
			nameBox.MaxLength = allowedLength;
		}

		
		protected override void AddValidators(TableCell cell, Control text_control) {
			TextBox nameBox = (TextBox)this.m_dataControl;
			
			int textLength = nameBox.Text.Length;

			// These checks read the text box's current text and throw ValidationUsernameException
			// instead of adding a validator.
			if(textLength>allowedLength)
				throw new ValidationUsernameException();

			if(nameBox.Text.StartsWith("."))
				throw new ValidationUsernameException();

			string regex = "[a-zA-Z0-9-_.]+";
			
			base.AddValidators(cell, text_control);

			string msg = _("MSGID_11BC3292");
			RegexValidator val = new RegexValidator(text_control, regex, msg);
			val.ValidationExpression = regex;
			cell.Controls.Add(val);
		}
	}
}
