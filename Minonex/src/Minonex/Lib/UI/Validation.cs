using System.Collections;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Minonex.Lib.UI
{
	/// <summary>A part of a form that is checked only while it is in use (a ticked service row).</summary>
	public interface IControlledValidation
	{
		bool NeedsValidation { get; }
	}

	/// <summary>Valid when at least one of the check boxes (CheckBoxList, HtmlInputCheckBox items) is ticked.</summary>
	public class HtmlInputCheckBoxValidator : BaseValidator
	{
		public IList CheckBoxList = new ArrayList();

		protected override bool ControlPropertiesValid()
		{
			return true;
		}

		protected override bool EvaluateIsValid()
		{
			foreach (HtmlInputCheckBox box in CheckBoxList)
				if (box.Checked)
					return true;
			return false;
		}
	}
}
