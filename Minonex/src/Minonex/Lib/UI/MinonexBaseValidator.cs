using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.I18N;

namespace Minonex.Lib.UI
{
	/// <summary>
	/// Base of the panel's own field validators: validates the given control (by its ID) and shows the
	/// given text until the check (EvaluateIsValid) sets its own message; MinonexEvaluateIsValid lets the
	/// validator prepare its check before the page is drawn.
	/// </summary>
	public abstract class MinonexBaseValidator : BaseValidator
	{
		protected MinonexBaseValidator(Control c, string textmsg)
		{
			ControlToValidate = c.ID;
			ErrorMessage = textmsg;
			Display = ValidatorDisplay.Dynamic;
		}

		public static string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		protected abstract void MinonexEvaluateIsValid();

		protected override void OnPreRender(EventArgs e)
		{
			MinonexEvaluateIsValid();
			base.OnPreRender(e);
		}
	}
}
