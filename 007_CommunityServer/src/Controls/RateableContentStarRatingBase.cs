using System;
using System.Text;
using System.Web;
using System.Web.UI;
using CommunityServer.Components;
namespace CommunityServer.Controls
{
	/// <summary>
	/// Base control for rendering and submitting star ratings of IRateableContent items.
	/// </summary>
	public abstract class RateableContentStarRatingBase : WrappedContentBase, ICallbackEventHandler
	{
		/// <summary>
		/// Set by RaiseCallbackEvent and read by GetCallbackResult; ASP.NET calls these two in that
		/// order within the same callback request.
		/// </summary>
		string _callbackArgument;

		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
			// The span is left open so the optional onclick attribute can be appended before it is
			// closed.
			control.Controls.Add(new LiteralControl(string.Format("<span id=\"{0}\" title=\"{1}\"",ClientID, GetTitleText())));

			// Details open on click only when the stars themselves cannot be clicked to rate, so
			// the two click behaviours never compete.
			if ((IsReadOnly || !GetCanRate()) && GetEnableDetails() && !string.IsNullOrEmpty(GetViewDetailsScript()))
			{
				control.Controls.Add(new LiteralControl(string.Format(" onclick=\"{0}\" style=\"cursor: pointer;\"", GetViewDetailsScript())));
			}

			control.Controls.Add(new LiteralControl("></span>"));

			// The client script reads the average from this hidden field, which must keep the
			// "{ClientID}_Value" id.
			control.Controls.Add(
				new LiteralControl(
				string.Format("<input type=\"hidden\" value=\"{0}\" id=\"{1}_Value\" />", CommunityServer.Components.JavaScript.Encode(GetRatingAverage().ToString(System.Globalization.CultureInfo.InvariantCulture)), ClientID)));
		}

		string ICallbackEventHandler.GetCallbackResult()
		{
			// GetCanRate is checked here and again in Rate; a callback with no argument or from a
			// user who cannot rate returns an empty string.
			if (_callbackArgument != null && GetCanRate())
			{
				// Parsed with the current culture; a non-numeric argument throws FormatException.
				double aValue = double.Parse(_callbackArgument);

				Rate(aValue);

				// Builds a JavaScript array literal: new average, title text, details script
				// (empty when details are off), and whether rating is still allowed after this
				// vote.
				return string.Format("new Array({0}, '{1}', '{2}', {3});",
					CommunityServer.Components.JavaScript.Encode(GetRatingAverage().ToString(System.Globalization.CultureInfo.InvariantCulture)),
					CommunityServer.Components.JavaScript.Encode(GetTitleText()),
					GetEnableDetails() ? CommunityServer.Components.JavaScript.Encode(GetViewDetailsScript()) : "",
					GetCanRate() ? "true" : "false"
					);
			}

			return string.Empty;
		}

		void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
		{
			_callbackArgument = eventArgument;
		}

		#region Abstract

		/// <summary>
		/// Gets a button wireup script that can show the ratings details (probably a modal rating viewer window)
		/// </summary>
		/// <returns>Script to run as part of a button click</returns>
		protected abstract string GetViewDetailsScript();

		/// <summary>
		/// Gets a value indicating whether there is an associated details popup that can display the ratings details
		/// </summary>
		/// <returns></returns>
		protected abstract bool GetEnableDetails();

		#endregion

		#region Ratings

		/// <summary>
		/// Gets the numeric current average rating
		/// </summary>
		/// <returns></returns>
		protected virtual double GetRatingAverage()
		{
			IRateableContent content = DataSource as IRateableContent;
			// RatingCount > 0 guards the division; with no ratings the average is 0.0. Example:
			// sum 13 over 4 ratings gives 3.25.
			if (content != null && content.RatingCount > 0)
			{
				int total = content.RatingSum;
				int count = content.RatingCount;

				return (double)total / (double)count;
			}

			return 0.0;
		}

		/// <summary>
		/// Gets the number of ratings matching the current criteria
		/// </summary>
		/// <returns></returns>
		protected virtual int GetRatingCount()
		{
			IRateableContent content = DataSource as IRateableContent;
			if (content != null)
			{
				return content.RatingCount;
			}

			return 0;
		}

		/// <summary>
		/// Determines if the rating is allowed by this user
		/// </summary>
		/// <returns></returns>
		protected virtual bool GetCanRate()
		{
			IRateableContent content = DataSource as IRateableContent;
			if (content != null)
			{
				return content.CanRate(CSControlUtility.Instance().GetCurrentCSContext(Page).User);
			}

			return false;
		}

		/// <summary>
		/// Performs the rating
		/// </summary>
		/// <param name="value"></param>
		protected void Rate(double value)
		{
			IRateableContent content = DataSource as IRateableContent;
			if (content != null && GetCanRate())
			{
				// The fractional part is truncated, not rounded: 3.9 is stored as 3.
				content.Rate(CSControlUtility.Instance().GetCurrentCSContext(Page).User, (int)value);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// CSS class used to style ratings
		/// </summary>
		public virtual string RatingCssClass
		{
			get
			{
				string _value = (string)ViewState["RatingCssClass"];
				return _value == null ? string.Empty : _value;
			}
			set { ViewState["RatingCssClass"] = value; }
		}

		/// <summary>
		/// CSS class automatically applied when hovering over a rating
		/// </summary>
		public virtual string RatingActiveCssClass
		{
			get
			{
				string _value = (string)ViewState["RatingActiveCssClass"];
				return _value == null ? string.Empty : _value;
			}
			set { ViewState["RatingActiveCssClass"] = value; }
		}

		/// <summary>
		/// CSS class applied to the control when it is Read-Only (in place of RatingActiveCssClass)
		/// </summary>
		public virtual string RatingReadOnlyCssClass
		{
			get
			{
				string _value = (string)ViewState["RatingReadOnlyCssClass"];
				return _value == null ? string.Empty : _value;
			}
			set { ViewState["RatingReadOnlyCssClass"] = value; }
		}

		/// <summary>
		/// The local path to the rating icons.  This folder should consist of Rating_0.gif, Rating_1.gif, Rating_2.gif, Rating_3.gif, Rating_4.gif, and Rating_5.gif
		/// </summary>
		public virtual string ImagesBaseUrl
		{
			get
			{
				string _value = (string)ViewState["ImagesBaseUrl"];
				return _value == null ? string.Empty : _value;
			}
			set { ViewState["ImagesBaseUrl"] = value; }
		}

		/// <summary>
		/// Indicates whether the control hovers and responds to clicks, or simply displays an expected value
		/// </summary>
		public virtual bool IsReadOnly
		{
			get
			{
				object _value = ViewState["IsReadOnly"];
				return _value == null ? false : (bool)_value;
			}
			set { ViewState["IsReadOnly"] = value; }
		}

		/// <summary>
		/// Determines if the control is visible and properly wired up.  If not, careful consideration should be taken before changing this usage.
		/// </summary>
		public override bool Visible
		{
			get
			{
				// Hidden when there is no content, or when nothing can be done and nothing can be
				// shown: read-only or not allowed to rate, and no ratings yet.
				if (this.DataSource == null || (IsReadOnly || !GetCanRate()) && GetRatingCount() == 0)
					return false;

				return base.Visible;
			}
			set
			{
				// Setting Visible records the requested visibility instead of forcing it, so the
				// rule in the getter still applies.
				this.AutomatedVisible = value;
			}
		}

		private IRateableContent _rateableContent;
		/// <summary>
		/// The IRateableContent item being rated - this will automatically be gotten from either QueryString or ViewState if it is not explicitly set
		/// </summary>
		public override object DataSource
		{
			get
			{
				// Resolved lazily once per request and cached; a null result is looked up again on
				// every access.
				if (_rateableContent == null)
				{
					_rateableContent = CSControlUtility.Instance().GetCurrentRateableContent(this);
				}

				return _rateableContent;
			}
			set
			{
				// Null also fails the type test and throws.
				if (value is IRateableContent)
				{
					_rateableContent = (IRateableContent)value;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid IRateableContent object");
				}
			}
		}

		#endregion

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			CSControlUtility.Instance().RegisterClientScriptResource(this, typeof(RateableContentStarRatingBase), "CommunityServer.Controls.Base.RateableContentStarRatingBase.js");

			StringBuilder js = new StringBuilder();
			// The rating script object takes the ClientID as its variable name, 5 stars, and six
			// labels ordered from zero to five stars.
			js.Append("<script type=\"text/javascript\">\n// <![CDATA[\nvar " + ClientID + "=new RateableContentRating('" + ClientID + "','" +
				ClientID + "','" +
				ClientID + "_Value', 5, '" + Context.Response.ApplyAppPathModifier(ImagesBaseUrl) + "', false, '" +
				RatingCssClass + "','" + RatingActiveCssClass + "','" + RatingReadOnlyCssClass + "',['" +
				CommunityServer.Components.JavaScript.Encode(CommunityServer.Components.ResourceManager.GetString("PostRating_Zero")) + "','" +
				CommunityServer.Components.JavaScript.Encode(CommunityServer.Components.ResourceManager.GetString("PostRating_One")) + "','" +
				CommunityServer.Components.JavaScript.Encode(CommunityServer.Components.ResourceManager.GetString("PostRating_Two")) + "','" +
				CommunityServer.Components.JavaScript.Encode(CommunityServer.Components.ResourceManager.GetString("PostRating_Three")) + "','" +
				CommunityServer.Components.JavaScript.Encode(CommunityServer.Components.ResourceManager.GetString("PostRating_Four")) + "','" +
				CommunityServer.Components.JavaScript.Encode(CommunityServer.Components.ResourceManager.GetString("PostRating_Five")) + "'],");
			// The first flag is read-only mode, true whenever the user cannot actually rate.
			js.Append(!IsReadOnly && GetCanRate() ? "false" : "true");
			js.Append(",");
			js.Append(IsReadOnly == false ? "true" : "false");
			js.Append(");\n// ]]>\n</script>");
			CSControlUtility.Instance().RegisterStartupScript(this, typeof(RateableContentStarRatingBase), ClientID, js.ToString(), false);

			// Defines "{ClientID}_ajax.SaveRating", which the rating script calls to post the
			// chosen value back through the callback handlers above.
			CSControlUtility.Instance().RegisterStartupScript(this, typeof(RateableContentStarRatingBase), ClientID + "_AJAX",
				string.Format("<script type=\"text/javascript\">\r\n" +
				"            // <![CDATA[\r\n" +
				"            var {0}_ajax={{\"SaveRating\":function(rating,successFunction,failureFunction){{{1}}}}};\r\n" +
				"            // ]]>\r\n" +
				"            </script>",
				ClientID,
				Page.ClientScript.GetCallbackEventReference(this, "rating", "successFunction", "rating", "failureFunction", false)
				),
				false);

		}

		protected virtual string GetTitleText()
		{
			string rating = "?";

			// The average is rounded to pick a label, so 3.5 uses the "Four" label; a value
			// outside 0 to 5 keeps "?".
			switch ((int)Math.Round(GetRatingAverage()))
			{
				case 0:
					rating = CommunityServer.Components.ResourceManager.GetString("PostRating_Zero");
					break;
				case 1:
					rating = CommunityServer.Components.ResourceManager.GetString("PostRating_One");
					break;
				case 2:
					rating = CommunityServer.Components.ResourceManager.GetString("PostRating_Two");
					break;
				case 3:
					rating = CommunityServer.Components.ResourceManager.GetString("PostRating_Three");
					break;
				case 4:
					rating = CommunityServer.Components.ResourceManager.GetString("PostRating_Four");
					break;
				case 5:
					rating = CommunityServer.Components.ResourceManager.GetString("PostRating_Five");
					break;
			}

			if (GetRatingCount() > 0)
			{
				if (GetEnableDetails())
				{
					// The "#.##" format turns 0 into an empty string, so a zero average is written
					// out explicitly as "0".
					if (GetRatingAverage() == 0.0)
					{
						return string.Format(CommunityServer.Components.ResourceManager.GetString("PostRating_AltText"), rating, "0", GetRatingCount());
					}
					else
					{
						// Example: an average of 3.333 shows as "3.33", and 4.0 shows as "4".
						return string.Format(CommunityServer.Components.ResourceManager.GetString("PostRating_AltText"), rating, GetRatingAverage().ToString("#.##"), GetRatingCount());
					}
				}
				else if (GetRatingAverage() == 0.0)
				{
					return string.Format(CommunityServer.Components.ResourceManager.GetString("Rating_AltText"), rating, "0");
				}
				else
				{
					return string.Format(CommunityServer.Components.ResourceManager.GetString("Rating_AltText"), rating, GetRatingAverage().ToString("#.##"));
				}
			}

			return CommunityServer.Components.ResourceManager.GetString("Rating_NoRatings");
		}
	}
}
