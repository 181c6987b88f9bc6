using System.Web.UI;
using System.Web.UI.WebControls;

namespace Minonex.Lib.UI.FormTable
{
	/// <summary>Checks that the whole input of the control matches the pattern (an empty input passes).</summary>
	public class RegexValidator : RegularExpressionValidator
	{
		public RegexValidator(Control control, string pattern, string errorMessage)
		{
			ControlToValidate = control.ID;
			ValidationExpression = pattern;
			ErrorMessage = errorMessage;
			Text = "*";
			Display = ValidatorDisplay.Dynamic;
		}
	}

	/// <summary>Checks that the control holds a whole number from min to max.</summary>
	public class RangeValidator : System.Web.UI.WebControls.RangeValidator
	{
		public RangeValidator(Control control, string errorMessage, int min, int max)
		{
			ControlToValidate = control.ID;
			Type = ValidationDataType.Integer;
			MinimumValue = min.ToString();
			MaximumValue = max.ToString();
			ErrorMessage = errorMessage;
			Text = "*";
			Display = ValidatorDisplay.Dynamic;
		}
	}

	/// <summary>
	/// An amount field with a check box beside it: ticking the box puts InfiniteNumber ("-1", no limit,
	/// unless a caller gives another number) into the field.
	/// </summary>
	public class FiniteInfiniteBox : TextBox
	{
		public string InfiniteNumber = "-1";
		private string infiniteLabel;

		public FiniteInfiniteBox() : this(GlobalStrings_Unlimited) { }

		public FiniteInfiniteBox(string infiniteLabel)
		{
			this.infiniteLabel = infiniteLabel;
			Width = Unit.Pixel(50);
		}

		private const string GlobalStrings_Unlimited = "Unlimited";

		protected override void Render(HtmlTextWriter writer)
		{
			base.Render(writer);
			bool infinite = Text == InfiniteNumber;
			writer.Write(" <input type=\"checkbox\" id=\"" + ClientID + "_inf\"" + (infinite ? " checked=\"checked\"" : "")
				+ " onclick=\"var b=document.getElementById('" + ClientID + "');if(this.checked){b.value='" + InfiniteNumber
				+ "';b.readOnly=true;}else{b.readOnly=false;if(b.value=='" + InfiniteNumber + "')b.value='0';}\" />");
			writer.Write("<label for=\"" + ClientID + "_inf\">" + HtmlUtil.Encode(infiniteLabel) + "</label>");
		}
	}
}
