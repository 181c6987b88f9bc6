/*
 * Evaluates declarative page conditions to a true or false Result without rendering any markup. A
 * comparison condition fetches a left and a right value through abstract hooks, turns nulls into
 * empty strings, lets subclasses adjust each value, and then dispatches on Operator to a
 * comparison whose kind follows the runtime type of the left value. The property-based subclass
 * reads the left value from a named property of its DataSource and the right value from the
 * ComparisonValue text, which a numeric adjustment can shift. The theme subclass loads its
 * DataSource lazily from the configuration of the current or previewed theme. Settings are kept in
 * ViewState.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Base class for condition controls that evaluate to a boolean result
	/// </summary>
	public abstract class ConditionBase : Control
	{
		/// <summary>
		/// Subclasses compute this on each read; ConditionBase itself caches no result.
		/// </summary>
		public abstract bool Result
		{
			get;
		}

		/// <summary>
		/// Left empty so the condition writes no output; it only supplies Result to whatever
		/// evaluates it.
		/// </summary>
		protected override void Render(HtmlTextWriter writer)
		{
		}

		/// <summary>
		/// Only nested ConditionBase controls are kept as children; literal text, whitespace and
		/// any other parsed controls are dropped without error.
		/// </summary>
		protected override void AddParsedSubObject(object obj)
		{
			if (obj is ConditionBase)
				base.AddParsedSubObject(obj);
		}

		/// <summary>
		/// Tells callers which page event to evaluate the condition in: DataBind unless a subclass
		/// overrides it, as the theme condition does with Load.
		/// </summary>
		public virtual ConditionProcessEvent ProcessDuring
		{
			get { return ConditionProcessEvent.DataBind; }
		}
	}

	/// <summary>
	/// Condition provider that provides comparison logical operators such as Equal To, Less Than, etc...
	/// </summary>
	public abstract class ComparisonConditionBase : ConditionBase
	{
		/// <summary>
		/// Either hook may return null; Result replaces null with an empty string before any
		/// comparison.
		/// </summary>
		protected abstract object GetLeftValue();

		protected abstract object GetRightValue();

		/// <summary>
		/// Gets or sets the <see cref="ComparisonConditionOperator"/>
		/// </summary>
		public ComparisonConditionOperator Operator
		{
			get
			{
				// Unset means None, which reaches the default branch of Result and yields false.
				return (ComparisonConditionOperator)(ViewState["Operator"] ?? ComparisonConditionOperator.None);
			}
			set
			{
				ViewState["Operator"] = value;
			}
		}

		/// <summary>
		/// Allows for an audit and alteration of the left value being provided to the comparison conditions
		/// </summary>
		protected virtual object ApplyLeftValueAlterations(object leftValue, object rightValue)
		{
			return leftValue;
		}

		/// <summary>
		/// Allows for an audit and alteration of the right value being provided to the comparison conditions
		/// </summary>
		protected virtual object ApplyRightValueAlterations(object rightValue, object leftValue)
		{
			return rightValue;
		}

		/// <summary>
		/// Gets a bool indicating if the combination of ComparisonProperty and the ComparisonOperator 
		/// that is supplied results in a true statement.
		/// </summary>
		public override bool Result
		{
			get
			{
				// Nulls become empty strings so the comparison methods can call ToString on both
				// sides without a null check.
				object left = GetLeftValue() ?? string.Empty;
				object right = GetRightValue() ?? string.Empty;

				// Left is adjusted first, and the adjusted left is what the right-side hook sees,
				// so a right-side override can branch on the final left type;
				// PropertyValueComparisonBase relies on this for DateTime and numeric left values.
				left = ApplyLeftValueAlterations(left, right);
				right = ApplyRightValueAlterations(right, left);

				switch (this.Operator)
				{
					case ComparisonConditionOperator.Contains:
						return GetContainsResult(left, right);
					case ComparisonConditionOperator.EndsWith:
						return GetEndsWithResult(left, right);
					case ComparisonConditionOperator.EqualTo:
						return GetEqualToResult(left, right);
					case ComparisonConditionOperator.GreaterThan:
						return GetGreaterThanResult(left, right);
					case ComparisonConditionOperator.GreaterThanOrEqualTo:
						return GetGreaterThanOrEqualToResult(left, right);
					case ComparisonConditionOperator.LessThan:
						return GetLessThanResult(left, right);
					case ComparisonConditionOperator.LessThanOrEqualTo:
						return GetLessThanOrEqualToResult(left, right);
					case ComparisonConditionOperator.StartsWith:
						return GetStartsWithResult(left, right);
					case ComparisonConditionOperator.IsSetOrTrue:
						return GetIsSetResult(left, right);
					case ComparisonConditionOperator.ContainsVisibleHtml:
						return GetContainsVisibleHtmlResult(left, right);
					// None or any unlisted operator gives false rather than throwing.
					default:
						return false;
				}
			}
		}


		/// <summary>
		/// The runtime type of left decides how right is parsed: a DateTime, int or double left
		/// parses right's text into the same type, so a left of 5 and a right of "10" compares 5
		/// &lt; 10 and gives true. Text that does not parse throws FormatException. Any other left
		/// falls back to CompareTo on left's text.
		/// </summary>
		protected virtual bool GetLessThanResult(object left, object right)
		{
			if (left is DateTime)
				return ((DateTime)left) < DateTime.Parse(right.ToString());
			else if (left is int)
				return ((int)left) < int.Parse(right.ToString());
			else if (left is double)
				return ((double)left) < double.Parse(right.ToString());
			else
				return left.ToString().CompareTo(right) < 0;
		}

		/// <summary>
		/// Uses the same type dispatch as GetLessThanResult, with the comparison reversed.
		/// </summary>
		protected virtual bool GetGreaterThanResult(object left, object right)
		{
			if (left is DateTime)
				return ((DateTime)left) > DateTime.Parse(right.ToString());
			else if (left is int)
				return ((int)left) > int.Parse(right.ToString());
			else if (left is double)
				return ((double)left) > double.Parse(right.ToString());
			else
				return left.ToString().CompareTo(right) > 0;
		}

		protected virtual bool GetLessThanOrEqualToResult(object left, object right)
		{
			if (left is DateTime)
				return ((DateTime)left) <= DateTime.Parse(right.ToString());
			else if (left is int)
				return ((int)left) <= int.Parse(right.ToString());
			else if (left is double)
				return ((double)left) <= double.Parse(right.ToString());
			else
				return left.ToString().CompareTo(right) <= 0;
		}

		protected virtual bool GetGreaterThanOrEqualToResult(object left, object right)
		{
			if (left is DateTime)
				return ((DateTime)left) >= DateTime.Parse(right.ToString());
			else if (left is int)
				return ((int)left) >= int.Parse(right.ToString());
			else if (left is double)
				return ((double)left) >= double.Parse(right.ToString());
			else
				return left.ToString().CompareTo(right) >= 0;
		}

		/// <summary>
		/// Numbers and dates compare after right is parsed to left's type, so an int 7 equals "7";
		/// all other types compare their ToString texts exactly, letter case included.
		/// </summary>
		protected virtual bool GetEqualToResult(object left, object right)
		{
			if (left is DateTime)
				return ((DateTime)left) == DateTime.Parse(right.ToString());
			else if (left is int)
				return ((int)left) == int.Parse(right.ToString());
			else if (left is double)
				return ((double)left) == double.Parse(right.ToString());
			else
				return left.ToString() == right.ToString();
		}

		/// <summary>
		/// Text operators ignore types: both sides go through ToString, so an int 123 contains "2".
		/// An empty right value matches any left.
		/// </summary>
		protected virtual bool GetContainsResult(object left, object right)
		{
			return left.ToString().Contains(right.ToString());
		}

		protected virtual bool GetStartsWithResult(object left, object right)
		{
			return left.ToString().StartsWith(right.ToString());
		}

		protected virtual bool GetEndsWithResult(object left, object right)
		{
			return left.ToString().EndsWith(right.ToString());
		}

		/// <summary>
		/// Right is ignored. A value counts as set when it is true, a date other than the minimum,
		/// a nonzero number, a non-empty Guid, or, for anything else, non-empty text, so the empty
		/// string substituted for null counts as unset.
		/// </summary>
		protected virtual bool GetIsSetResult(object left, object right)
		{
			if (left is bool)
				return (bool)left;
			else if (left is DateTime)
				return (DateTime)left != DateTime.MinValue;
			else if (left is int)
				return ((int)left) != 0;
			else if (left is double)
				return ((double)left) != 0.0;
			else if (left is Guid)
				return ((Guid)left) != Guid.Empty;
			else
				return !string.IsNullOrEmpty(left.ToString());

		}

		/// <summary>
		/// Right is ignored; the left's text goes to the shared utility, which decides whether the
		/// HTML has content. The null check only matters if an override of
		/// ApplyLeftValueAlterations returns null.
		/// </summary>
		protected virtual bool GetContainsVisibleHtmlResult(object left, object right)
		{
			if (left == null)
				return false;

			return CSControlUtility.Instance().HtmlContainsContent(left.ToString());
		}
	}

	/// <summary>
	/// Abstract base call for comparison conditions that are powered by control properties
	/// </summary>
	public abstract class PropertyValueComparisonBase : ComparisonConditionBase
	{
		/// <summary>
		/// Reads the property named by ComparisonProperty from DataSource through DataBinder. With
		/// no data source or no property name the left value is null, which Result turns into an
		/// empty string.
		/// </summary>
		protected override object GetLeftValue()
		{
			if (this.DataSource != null && !string.IsNullOrEmpty(this.ComparisonProperty))
				return System.Web.UI.DataBinder.GetPropertyValue(DataSource, this.ComparisonProperty);

			return null;
		}

		/// <summary>
		/// ComparisonValue is typed as a string; numeric and date comparisons parse it later
		/// according to the left value's type.
		/// </summary>
		protected override object GetRightValue()
		{
			return this.ComparisonValue;
		}

		protected override object ApplyRightValueAlterations(object rightValue, object leftValue)
		{
			rightValue = base.ApplyRightValueAlterations(rightValue, leftValue);

			// The keywords now and today, in any letter case, are only recognised when the left
			// value is a DateTime; otherwise they stay as plain text.
			if (leftValue is DateTime && rightValue != null && rightValue is string)
			{
				switch (rightValue.ToString().ToLower())
				{
					case "now":
						rightValue = DateTime.Now;
						break;

					case "today":
						rightValue = DateTime.Today;
						break;
				}
			}

			// A nonzero adjustment is added to the right value. With a DateTime left, a right of
			// today and an adjustment of -7 in the default unit becomes today minus seven days.
			// For an int or double left the number is added directly, so "10" with 5 becomes 15.
			// For other left types the adjustment has no effect.
			if (this.ComparisonValueAdjustment != 0)
			{
				if (leftValue is DateTime)
				{
					// Right may already be a DateTime from the keyword step; it is round-tripped
					// through its text here, and text that does not parse as a date throws.
					DateTime val = DateTime.Parse(rightValue.ToString());

					switch (this.ComparisonValueAdjustmentUnit)
					{
						case ValueAdjustmentUnit.Minute:
							rightValue = val.AddMinutes(this.ComparisonValueAdjustment);
							break;

						case ValueAdjustmentUnit.Hour:
							rightValue = val.AddHours(this.ComparisonValueAdjustment);
							break;

						case ValueAdjustmentUnit.Month:
							rightValue = val.AddMonths(this.ComparisonValueAdjustment);
							break;

						case ValueAdjustmentUnit.Year:
							rightValue = val.AddYears(this.ComparisonValueAdjustment);
							break;

						// Days are used for Default and for any unit not listed above.
						default:
							rightValue = val.AddDays(this.ComparisonValueAdjustment);
							break;
					}
				}
				else if (leftValue is int)
				{
					rightValue = int.Parse(rightValue.ToString()) + this.ComparisonValueAdjustment;
				}
				else if (leftValue is double)
				{
					rightValue = double.Parse(rightValue.ToString()) + this.ComparisonValueAdjustment;
				}
			}

			return rightValue;
		}

		public virtual string ComparisonProperty
		{
			get { return (string)(ViewState["ComparisonProperty"] ?? string.Empty); }
			set { ViewState["ComparisonProperty"] = value; }
		}

		public virtual string ComparisonValue
		{
			get { return (string)(ViewState["ComparisonValue"] ?? string.Empty); }
			set { ViewState["ComparisonValue"] = value; }
		}

		public virtual int ComparisonValueAdjustment
		{
			get { return (int)(ViewState["ComparisonValueAdjustment"] ?? 0); }
			set { ViewState["ComparisonValueAdjustment"] = value; }
		}

		public virtual ValueAdjustmentUnit ComparisonValueAdjustmentUnit
		{
			get { return (ValueAdjustmentUnit)(ViewState["ComparisonValueAdjustmentUnit"] ?? ValueAdjustmentUnit.Default); }
			set { ViewState["ComparisonValueAdjustmentUnit"] = value; }
		}

		public abstract object DataSource
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Provides PropertyValueComparison functionality for site theme configuration data
	/// </summary>
	public class SiteThemeConfigurationDataPropertyValueComparison : PropertyValueComparisonBase
	{
		private ThemeConfigurationData _dataSource;

		/// <summary>
		/// Theme settings are evaluated during Load instead of DataBind.
		/// </summary>
		public override ConditionProcessEvent ProcessDuring
		{
			get
			{
				return ConditionProcessEvent.Load;
			}
		}

		public override object DataSource
		{
			get
			{
				// Loaded on first read and kept in the field. While the visitor is previewing a
				// theme, the preview's settings are read by its preview ID; otherwise the saved
				// settings are read.
				if (_dataSource == null && !string.IsNullOrEmpty(this.ThemeName))
				{
					CSContext ctx = CSControlUtility.Instance().GetCurrentCSContext(this.Page);

					if (ctx.ThemePreviewCookie.IsPreviewing())
						_dataSource = ThemeConfigurationDatas.GetThemeConfigurationData(this.ThemeName, ctx.ThemePreviewCookie.PreviewID, true);
					else
						_dataSource = ThemeConfigurationDatas.GetThemeConfigurationData(this.ThemeName, true);
				}

				return _dataSource;
			}
			set
			{
				// Anything other than a ThemeConfigurationData, including null, throws.
				if (value is ThemeConfigurationData)
					_dataSource = value as ThemeConfigurationData;
				else
					throw new System.InvalidCastException("DataSource must be a valid ThemeConfigurationData object");
			}
		}

		public virtual string ThemeName
		{
			// Without an explicit ThemeName, the current site theme from the request context is
			// used.
			get { return (string)(ViewState["ThemeName"] ?? CSControlUtility.Instance().GetCurrentCSContext(this.Page).SiteTheme); }
			set { ViewState["ThemeName"] = value; }
		}

		/// <summary>
		/// Reads the setting by name from the theme configuration instead of through DataBinder,
		/// passing null as the fallback.
		/// </summary>
		protected override object GetLeftValue()
		{
			ThemeConfigurationData tcData = this.DataSource as ThemeConfigurationData;

			if (tcData != null)
				return tcData.GetObjectValue(this.ComparisonProperty, null);

			return null;
		}
	}
}
