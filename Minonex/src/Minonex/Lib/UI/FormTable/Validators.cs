using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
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

	/// <summary>Checks that the control holds an IP address (an empty input passes).</summary>
	public class IPAddressValidator : RegexValidator
	{
		public IPAddressValidator(Control control, string errorMessage) : base(control, IPRow.Pattern, errorMessage) { }
	}

	/// <summary>Checks that the input is min to max characters long (no upper bound when max is 0); an empty input is 0 long.</summary>
	public class StringLengthValidator : BaseValidator
	{
		private int min;
		private int max;

		public StringLengthValidator(Control control, string label, int min, int max)
		{
			ControlToValidate = control.ID;
			this.min = min;
			this.max = max;
			ErrorMessage = max > 0 ? String.Format("{0} must be {1} to {2} characters long.", label, min, max)
				: String.Format("{0} must be at least {1} characters long.", label, min);
			Text = "*";
			Display = ValidatorDisplay.Dynamic;
		}

		protected override bool EvaluateIsValid()
		{
			string value = GetControlValidationValue(ControlToValidate);
			int length = value == null ? 0 : value.Length;
			return length >= min && (max <= 0 || length <= max);
		}
	}

	/// <summary>Checks that the input holds none of the special characters in InvalidCharacters.</summary>
	public class InvalidCharacterValidator : BaseValidator
	{
		public const string InvalidCharacters = "~`!@#$%^&*()+=[]{}|\\:;\"'<>,?/";

		public InvalidCharacterValidator(Control control, string label)
		{
			ControlToValidate = control.ID;
			ErrorMessage = String.Format("{0} must not hold any of the characters {1}", label, InvalidCharacters);
			Text = "*";
			Display = ValidatorDisplay.Dynamic;
		}

		protected override bool EvaluateIsValid()
		{
			string value = GetControlValidationValue(ControlToValidate);
			return value == null || value.IndexOfAny(InvalidCharacters.ToCharArray()) < 0;
		}
	}

	/// <summary>Checks that TextBoxControl is filled in when RadioButtonControl is the chosen button.</summary>
	public class RadioButtonTextBoxValidator : BaseValidator
	{
		public TextBox TextBoxControl;
		public HtmlInputRadioButton RadioButtonControl;

		protected override bool ControlPropertiesValid()
		{
			return TextBoxControl != null && RadioButtonControl != null;
		}

		protected override bool EvaluateIsValid()
		{
			return !RadioButtonControl.Checked || TextBoxControl.Text.Trim() != "";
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
