/*
 * Renders a yes/no rating widget for an IRateableContent item and records votes through an ASP.NET
 * client callback. BindDefaultContent writes HTML whose element ids are the client id plus _image,
 * _percent, _percenttext, _buttons and _thanks, the same ids OnPreRender passes to the client-side
 * object. A yes vote is sent as 4 and a no vote as 2. RaiseCallbackEvent stores the vote, and
 * GetCallbackResult applies it and returns a script array with the refreshed values. The yes and
 * no counts and the percentage are all derived from the content's RatingSum and RatingCount.
 */
using System;
using System.Text;
using System.Web.UI;
using CommunityServer.Components;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Abstract base class for server side yes/no rating.
	/// </summary>
	public abstract class RateableContentYesNoRatingBase : WrappedContentBase, ICallbackEventHandler
	{
        /// <summary>
        /// Set by RaiseCallbackEvent and read afterwards by GetCallbackResult.
        /// </summary>
        private string _callbackArgument = null;
        private IRateableContent _rateableContent = null;

        protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
        {
            // The outer div carries the client id that the startup script uses as its container,
            // and its title is the summary from GetTitleText.
            control.Controls.Add(new LiteralControl(string.Format("<div id=\"{0}\" class=\"{1}\" title=\"{2}\" >", this.ClientID, RatingContainerCssClass, GetTitleText())));

            if (Show == YesNoRatingUI.CurrentRating || Show == YesNoRatingUI.CurrentRatingAndForm)
            {
                control.Controls.Add(new LiteralControl("<div>"));
                string imageUrl = GetRatingImageUrl();
                // With no image URL, a hidden img with the same id is still written so the element
                // exists for the client script.
                if (!String.IsNullOrEmpty(imageUrl))
                {
                    control.Controls.Add(new LiteralControl(
                        string.Format("<img src=\"{0}\" id=\"{1}_image\" alt=\"\" />",
                        GetRatingImageUrl(), this.ClientID)));
                }
                else
                {
                    control.Controls.Add(new LiteralControl(string.Format("<img id=\"{0}_image\" alt=\"\" style=\"display:none;\" />", this.ClientID)));
                }

                // The percentage is cast to int and so truncated: 2 yes out of 3 gives 66.67,
                // shown as 66%. With no ratings the percent span is written empty and hidden.
                if (GetRatingCount() > 0)
                {
                    control.Controls.Add(new LiteralControl(string.Format("<span id=\"{0}_percent\" class=\"{1}\">{2}%</span> <span id=\"{0}_percenttext\">{3}</span></div>",
                        this.ClientID, GetRatingCssClass(), (int)GetRatingAverage(), ResourceManager.GetString("Rateable_PeopleFoundUseful"))));
                }
                else
                {
                    control.Controls.Add(new LiteralControl(string.Format("<span id=\"{0}_percent\" class=\"{1}\" style=\"display:none;\"></span> <span id=\"{0}_percenttext\">{2}</span></div>",
                        this.ClientID, GetRatingCssClass(), ResourceManager.GetString("Rateable_NotRated"))));
                }
            }

            // The buttons appear only when the control is not read-only, the current user may
            // rate, and Show includes the form.
            if (!IsReadOnly && GetCanRate() && (Show == YesNoRatingUI.RatingForm || Show == YesNoRatingUI.CurrentRatingAndForm))
            {
                control.Controls.Add(new LiteralControl(string.Format("<div class=\"{0}\" id=\"{1}_buttons\"><div class=\"{2}\">{3}</div>",
                    RatingButtonsContainerCssClass, this.ClientID, RatingButtonsDescriptionCssClass, ResourceManager.GetString("Rateable_WasUseful"))));
                
                // Yes passes 4 and no passes 2 to the client object's SetValue, and
                // GetYesRatingCount relies on exactly these two values.
                control.Controls.Add(new LiteralControl(string.Format("<a href=\"#\" onclick=\"{0}.SetValue(4); return false;\" class=\"{1}\" />{2}</a>", this.ClientID, YesButtonCssClass, ResourceManager.GetString("Yes"))));
                control.Controls.Add(new LiteralControl(string.Format("<a href=\"#\" onclick=\"{0}.SetValue(2); return false;\" class=\"{1}\" />{2}</a>", this.ClientID, NoButtonCssClass, ResourceManager.GetString("No"))));

                control.Controls.Add(new LiteralControl("</div>"));

                // A non-empty ThankYouMessage adds a hidden block with the _thanks id, filled from
                // the Rateable_ThanksComment resource.
                if (!String.IsNullOrEmpty(ThankYouMessage))
                {
                    control.Controls.Add(new LiteralControl(string.Format("<div class=\"{0}\" id=\"{1}_thanks\" style=\"display:none;\" >{2}</div>",
                        RatingButtonsContainerCssClass, this.ClientID, ResourceManager.GetString("Rateable_ThanksComment"))));
                }
            }

            control.Controls.Add(new LiteralControl("</div>"));
        }

        public virtual string RatingGoodImageUrl
        {
            get { return (ViewState["RatingGoodImageUrl"] as string) ?? string.Empty; }
            set { ViewState["RatingGoodImageUrl"] = value; }
        }

		public virtual string RatingBadImageUrl
		{
			get { return (ViewState["RatingBadImageUrl"] as string) ?? string.Empty; }
			set { ViewState["RatingBadImageUrl"] = value; }
		}

		public virtual string RatingContainerCssClass
		{
            get { return (ViewState["RatingContainerCssClass"] as string) ?? string.Empty; }
			set { ViewState["RatingContainerCssClass"] = value; }
		}

        public virtual string RatingContainerActiveCssClass
        {
            get { return (ViewState["RatingContainerActiveCssClass"] as string) ?? string.Empty; }
            set { ViewState["RatingContainerActiveCssClass"] = value; }
        }

        public virtual string RatingGoodCssClass
        {
            get { return (ViewState["RatingGoodCssClass"] as string) ?? string.Empty; }
            set { ViewState["RatingGoodCssClass"] = value; }
        }

        public virtual string RatingBadCssClass
        {
            get { return (ViewState["RatingBadCssClass"] as string) ?? string.Empty; }
            set { ViewState["RatingBadCssClass"] = value; }
        }

        public virtual string RatingButtonsContainerCssClass
        {
            get { return (ViewState["RatingButtonsContainerCssClass"] as string) ?? string.Empty; }
            set { ViewState["RatingButtonsContainerCssClass"] = value; }
        }

        public virtual string RatingButtonsDescriptionCssClass
        {
            get { return (ViewState["RatingButtonsDescriptionCssClass"] as string) ?? string.Empty; }
            set { ViewState["RatingButtonsDescriptionCssClass"] = value; }
        }

        public virtual string YesButtonCssClass
        {
            get { return (ViewState["YesButtonCssClass"] as string) ?? string.Empty; }
            set { ViewState["YesButtonCssClass"] = value; }
        }

        public virtual string NoButtonCssClass
        {
            get { return (ViewState["NoButtonCssClass"] as string) ?? string.Empty; }
            set { ViewState["NoButtonCssClass"] = value; }
        }

        public virtual string ThankYouMessage
        {
            get { return (ViewState["ThankYouMessage"] as string) ?? string.Empty; }
            set { ViewState["ThankYouMessage"] = value; }
        }

        public virtual YesNoRatingUI Show
        {
            // When unset, Show defaults to displaying both the current rating and the form.
            get { return (YesNoRatingUI)(ViewState["Show"] ?? YesNoRatingUI.CurrentRatingAndForm); }
            set { ViewState["Show"] = value; }
        }

        public virtual bool IsReadOnly
        {
            // When unset, IsReadOnly is false.
            get { object o = (ViewState["IsReadOnly"]); return (o != null && (bool)o); }
            set { ViewState["IsReadOnly"] = (value ? true : false); }
        }

		public override bool Visible
		{
            get
            {
                // Because && binds tighter than ||, the control hides when there is no content, or
                // when no one can rate here and there are no ratings to show. The setter writes
                // AutomatedVisible, so these checks still apply on every read.
                if (DataSource == null || (this.IsReadOnly || !GetCanRate()) && GetRatingCount() == 0)
                {
                    return false;
                }

                return base.Visible;
            }
			set { this.AutomatedVisible = value; }
		}

        public override object DataSource
        {
            get 
            {
                // The content is resolved once from the current context and cached in a field, not
                // in ViewState.
                if (_rateableContent == null)
                {
                    _rateableContent = CSControlUtility.Instance().GetCurrentRateableContent(this);
                }
                
                return _rateableContent;
            }
            set
            {
                // A null value also fails this test and throws.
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

        protected virtual double GetRatingAverage()
        {
            IRateableContent content = DataSource as IRateableContent;

            // Gives the percentage of yes votes: for example, 3 yes and 1 no gives 3 / 4 * 100 =
            // 75.
            if (content != null && content.RatingCount > 0)
            {
                return ((double)GetYesRatingCount() / (double)content.RatingCount) * 100;               
            }

            return 100;   // default to positive rating
        }

        protected virtual int GetYesRatingCount()
        {
            IRateableContent content = DataSource as IRateableContent;

            // Each yes adds 4 and each no adds 2 to RatingSum, so RatingSum / 2 - RatingCount =
            // (2y + n) - (y + n) = y. For example, 3 yes and 1 no give a sum of 14 and a count of
            // 4, and 7 - 4 = 3.
            if (content != null && content.RatingCount > 0)
            {
                return (content.RatingSum / 2) - content.RatingCount;
            }

            return 0;
        }

        protected virtual int GetNoRatingCount()
        {
            IRateableContent content = DataSource as IRateableContent;

            if (content != null && content.RatingCount > 0)
            {
                // With 3 yes votes out of 4 ratings this gives 1.
                return content.RatingCount - GetYesRatingCount();
            }

            return 0;
        }

		protected string GetRatingImageUrl()
		{
            // Exactly 50 counts as good, so one yes and one no shows the good image, and unrated
            // content (average 100) does too.
            if (GetRatingAverage() >= 50.0)
                return Context.Response.ApplyAppPathModifier(RatingGoodImageUrl);
            return Context.Response.ApplyAppPathModifier(RatingBadImageUrl);
		}

		protected string GetRatingCssClass()
		{
            // Uses the same 50 threshold as GetRatingImageUrl, so the image and the CSS class
            // agree.
            if (GetRatingAverage() >= 50.0)
				return RatingGoodCssClass;
			return RatingBadCssClass;
		}

		protected virtual int GetRatingCount()
		{
			IRateableContent content = DataSource as IRateableContent;

			if (content != null)
				return content.RatingCount;

			return 0;
		}

		protected virtual bool GetCanRate()
		{
			IRateableContent content = DataSource as IRateableContent;

            // Permission is checked for the current context's user, and with no content no one can
            // rate.
            return content != null && content.CanRate(CSControlUtility.Instance().GetCurrentCSContext(Page).User);
		}

        protected void Rate(double value)
		{
		    IRateableContent content = DataSource as IRateableContent;

		    // Permission is checked again here, and the value is truncated to int before being
		    // passed to Rate.
		    if (content != null && GetCanRate())
		            content.Rate(CSControlUtility.Instance().GetCurrentCSContext(Page).User, (int) value);
		}

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The script is registered only when the form may be shown. The startup script is
            // keyed by the client id, so each instance gets its own client object named after that
            // id. The last argument wraps the callback reference in a function of r, s and f: r is
            // both the argument and the context, s receives the result, f handles errors, and the
            // call is synchronous.
            if (Show != YesNoRatingUI.CurrentRating)
            {
                CSControlUtility.Instance().RegisterClientScriptResource(this, typeof(RateableContentYesNoRatingBase),
                    "CommunityServer.Controls.Base.RateableContentYesNoRatingBase.js");
                CSControlUtility.Instance().RegisterStartupScript(this, typeof(RateableContentYesNoRatingBase),
                    this.ClientID, string.Format(@"<script type=""text/javascript"">
// <![CDATA[
var {0} = new RateableContentYesNoRating('{0}','{0}','{0}_image','{0}_percent','{0}_percenttext','{0}_buttons','{0}_thanks','{1}','{2}',new Function('r','s','f','{3}'));
// ]]>
</script>", this.ClientID, 
       JavaScript.Encode(RatingContainerCssClass), 
       JavaScript.Encode(RatingContainerActiveCssClass),
       JavaScript.Encode(Page.ClientScript.GetCallbackEventReference(this, "r", "s", "r", "f", false))), false);
            }
        }

        protected virtual string GetTitleText()
        {
            // Zero ratings give the no-ratings text. Otherwise the summary format receives the
            // total, yes and no counts in that order.
            if (GetRatingCount() <= 0)
            {
                return ResourceManager.GetString("Rating_NoRatings");
            }

            return string.Format(ResourceManager.GetString("Rateable_Summary"), 
                GetRatingCount().ToString(), GetYesRatingCount().ToString(), GetNoRatingCount().ToString());
        }

        string ICallbackEventHandler.GetCallbackResult()
        {
            // Nothing happens unless an argument arrived and the user may rate, and double.Parse
            // throws on non-numeric text. The reply is a script array of count, title, image URL,
            // percentage and caption, with strings encoded for quoting. Here the percentage is
            // rounded by ToString("0"), so 66.67 becomes 67%.
            if (_callbackArgument != null && GetCanRate())
            {
                double value = double.Parse(_callbackArgument);
                Rate(value);

                return string.Format("new Array('{0}','{1}','{2}','{3}','{4}');",
                    GetRatingCount(),
                    JavaScript.Encode(GetTitleText()),
                    JavaScript.Encode(GetRatingImageUrl()),
                    JavaScript.Encode(GetRatingAverage().ToString("0") + "%"),
                    JavaScript.Encode(GetRatingCount() > 0 ? ResourceManager.GetString("Rateable_PeopleFoundUseful") : ResourceManager.GetString("Rateable_NotRated")));
            }

            return string.Empty;
        }

        void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
        {
            // This only stores the argument; the vote is applied later in GetCallbackResult.
            _callbackArgument = eventArgument;
        }
    }
}
