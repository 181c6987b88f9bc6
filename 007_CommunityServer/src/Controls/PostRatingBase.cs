/*
 * Provides a base for star-rating controls. Subclasses supply the rating, vote count, rating
 * permission and the Rate action. BindDefaultContent writes a span and a hidden input holding the
 * rating. OnPreRender registers a client PostRating object bound to those element IDs, plus a
 * SaveRating function that posts the chosen rating through an ASP.NET client callback. On the
 * server, RaiseCallbackEvent stores the argument and GetCallbackResult applies it with Rate. It
 * then returns a script array so the client can redraw the rating, title, details script and
 * permission.
 */
using CommunityServer.Components;
using System;
using System.Web.UI;

namespace CommunityServer.Controls
{
    /// <summary>
    /// The post rating base.
    /// </summary>
    public abstract class PostRatingBase : WrappedContentBase, ICallbackEventHandler
    {
        #region Callback

        /// <summary>
        /// Holds the rating sent by the client between RaiseCallbackEvent and GetCallbackResult,
        /// which ASP.NET calls in that order for one callback.
        /// </summary>
        private string _callbackArgument;

        string ICallbackEventHandler.GetCallbackResult()
        {
            if (_callbackArgument != null && UserCanRate)
            {
                // double.Parse uses the server's current culture, so a value it cannot read
                // throws.
                double rating = double.Parse(_callbackArgument);
                this.Rate(rating);

                // The client receives an array of the new rating (invariant culture), the title
                // text, the details script (empty unless details are enabled) and whether the user
                // may still rate.
                return string.Format("new Array({0}, '{1}', '{2}', {3});",
                JavaScript.Encode(this.CurrentRating.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                            JavaScript.Encode(this.GetTitleText()),
                EnableDetails ? JavaScript.Encode(this.ViewDetailsScript) : "",
                UserCanRate ? "true" : "false");
            }
            // An empty result tells the client nothing was applied. That happens when no argument
            // arrived or the user may not rate.
            return string.Empty;
        }
        void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
        {
            _callbackArgument = eventArgument;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets/Sets the style sheet to use when displaying the 
        /// PostRating. The control loads it's own base style sheet.
        /// </summary>
        public virtual string RatingCssClass
        {
            get { return (string)ViewState["RatingCssClass"] ?? string.Empty; }
            set { ViewState["RatingCssClass"] = value; }
        }

        /// <summary>
        /// Gets/Sets the style sheet to use when displaying the 
        /// PostRating. The control loads it's own base style sheet.
        /// </summary>
        public virtual string RatingActiveCssClass
        {
            get { return (string)ViewState["RatingActiveCssClass"] ?? string.Empty; }
            set { ViewState["RatingActiveCssClass"] = value; }
        }

        /// <summary>
        /// Gets/Sets the style sheet to use when displaying the 
        /// PostRating. The control loads it's own base style sheet.
        /// </summary>
        public virtual string RatingReadOnlyCssClass
        {
            get { return (string)ViewState["RatingReadOnlyCssClass"] ?? string.Empty; }
            set { ViewState["RatingReadOnlyCssClass"] = value; }
        }

        /// <summary>
        /// Gets/Sets the base Url
        /// </summary>
        public virtual string ImagesBaseUrl
        {
            get { return (string)ViewState["ImagesBaseUrl"] ?? string.Empty; }
            set { ViewState["ImagesBaseUrl"] = value; }
        }

        /// <summary>
        /// Gets/Sets what this control is read only. If true, the user can <b>not</b> click
        /// a star rating and update the value. Which also means the server 
        /// will not invoke any events sent by this control.
        /// </summary>
        public virtual bool IsReadOnly
        {
            get
            {
                object isReadOnly = ViewState["IsReadOnly"];
                if (isReadOnly != null)
                    return (bool)isReadOnly;
                return false;
            }
            set { ViewState["IsReadOnly"] = value; }
        }

        /// <summary>
        /// Gets/Sets the details script
        /// </summary>
        public abstract string ViewDetailsScript { get; set; }

        /// <summary>
        /// Gets/Sets whether details are displayed for this rating.
        /// </summary>
        public virtual bool EnableDetails
        {
            get
            {
                object enableDetails = ViewState["EnableDetails"];
                if (enableDetails != null)
                    return (bool)enableDetails;
                return false;
            }
            set { ViewState["EnableDetails"] = value; }
        }
        #endregion

        #region Abstract Properties
        protected abstract double CurrentRating { get; set; }

        protected abstract int CurrentVotes { get; set; }

        public override bool Visible
        {
            get
            {
                // Hidden when there is no data. Also hidden when there are no votes and the user
                // cannot add one. For example, 0 votes on a read-only control hides it, while 0
                // votes with rating allowed shows it so the first vote can be cast.
                if (this.DataSource == null ||
                   (this.IsReadOnly || !this.UserCanRate) && this.CurrentVotes == 0)
                    return false;
                return base.Visible;
            }
            // Assignments go to AutomatedVisible, not to base.Visible.
            set { base.AutomatedVisible = value; }
        }

        protected abstract bool UserCanRate { get; }
        #endregion

        #region Abstract Methods
        protected abstract void Rate(double value);

        #endregion

        protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
        {
            // The span's id is the ClientID, which the startup script uses to find the element.
            // Its title is the text from GetTitleText.
            control.Controls.Add(new LiteralControl(string.Format(@"<span id=""{0}"" title=""{1}""", this.ClientID, this.GetTitleText())));
            // A click opens details only when the user cannot rate, so clicking a rateable control
            // is left to the client script.
            if (this.IsReadOnly || !UserCanRate)
            {
                if (this.EnableDetails && !string.IsNullOrEmpty(this.ViewDetailsScript))
                    control.Controls.Add(new LiteralControl(string.Format(@" onclick=""{0}"" style=""cursor: pointer;""", this.ViewDetailsScript)));
            }
            control.Controls.Add(new LiteralControl("></span>"));
            // The hidden input id is ClientID plus "_Value", matching the ID passed to the client
            // PostRating object. The rating is written in invariant culture so the client always
            // sees a dot as decimal separator.
            control.Controls.Add(new LiteralControl(string.Format(@"<input type=""hidden"" value=""{0}"" id=""{1}_Value"" />", JavaScript.Encode(this.CurrentRating.ToString(System.Globalization.CultureInfo.InvariantCulture)), ClientID)));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The client script defining PostRating is registered before the startup script that
            // constructs it.
            CSControlUtility.Instance().RegisterClientScriptResource(this, typeof(PostRatingBase),
                "CommunityServer.Controls.Base.PostRatingBase.js");
            System.Text.StringBuilder registerScript = new System.Text.StringBuilder();

            registerScript.Append("<script type=\"text/javascript\">\n// <![CDATA[\nvar ");
            registerScript.Append(this.ClientID);
            registerScript.Append(@"=new PostRating('");
            registerScript.Append(this.ClientID);
            registerScript.Append(@"','");
            registerScript.Append(this.ClientID);
            registerScript.Append(@"','");
            registerScript.Append(this.ClientID);
            // The constant 5 is passed here, and it matches the six labels (zero to five) supplied
            // below.
            registerScript.Append(@"_Value', 5, '");
            registerScript.Append(Context.Response.ApplyAppPathModifier(this.ImagesBaseUrl));
            registerScript.Append(@"', false, '");
            registerScript.Append(this.RatingCssClass);
            registerScript.Append("','");
            registerScript.Append(this.RatingActiveCssClass);
            registerScript.Append("','");
            registerScript.Append(this.RatingReadOnlyCssClass);
            registerScript.Append(@"',['");
            registerScript.Append(JavaScript.Encode(ResourceManager.GetString("PostRating_Zero")));
            registerScript.Append(@"','");
            registerScript.Append(JavaScript.Encode(ResourceManager.GetString("PostRating_One")));
            registerScript.Append(@"','");
            registerScript.Append(JavaScript.Encode(ResourceManager.GetString("PostRating_Two")));
            registerScript.Append(@"','");
            registerScript.Append(JavaScript.Encode(ResourceManager.GetString("PostRating_Three")));
            registerScript.Append(@"','");
            registerScript.Append(JavaScript.Encode(ResourceManager.GetString("PostRating_Four")));
            registerScript.Append(@"','");
            registerScript.Append(JavaScript.Encode(ResourceManager.GetString("PostRating_Five")));
            registerScript.Append(@"'],");
            // The first flag is "true" when the control is read-only or the user cannot rate.
            registerScript.Append(!IsReadOnly && UserCanRate ? "false" : "true");
            registerScript.Append(@",");
            // The second flag depends only on IsReadOnly: "false" when read-only, otherwise
            // "true".
            registerScript.Append((this.IsReadOnly) ? "false" : "true");
            registerScript.Append(");\n// ]]>\n</script>");

            CSControlUtility.Instance().RegisterStartupScript(this, typeof(PostRatingBase),
                this.ClientID, registerScript.ToString(), false);

            // Defines ClientID_ajax.SaveRating, whose body is the callback reference. The rating
            // is passed as both argument and context, and the last argument false makes the
            // callback synchronous. Doubled braces are literal braces in string.Format.
            CSControlUtility.Instance().RegisterStartupScript(this, typeof(PostRatingBase),
                this.ClientID + "_AJAX",
                string.Format("<script type=\"text/javascript\">\r\n" +
                "            // <![CDATA[\r\n" +
                "            var {0}_ajax={{\"SaveRating\":function(rating,successFunction,failureFunction){{{1}}}}};\r\n" +
                "            // ]]>\r\n" +
                "            </script>"
                , this.ClientID,
                this.Page.ClientScript.GetCallbackEventReference(
                this, "rating", "successFunction", "rating", "failureFunction", false)),
                false);
        }

        /// <summary>
        /// Builds the tooltip: a label for the rounded rating plus the numeric value, and the vote
        /// count when details are enabled.
        /// </summary>
        protected virtual string GetTitleText()
        {
            // The label keeps "?" when the rounded rating falls outside 0–5.
            string cssClass = @"?";

            // Math.Round rounds halves to even by default: 2.5 becomes 2 ("Two") and 3.5 becomes 4
            // ("Four").
            switch ((int)Math.Round(CurrentRating))
            {
                case 0:
                    cssClass = ResourceManager.GetString("PostRating_Zero");
                    break;
                case 1:
                    cssClass = ResourceManager.GetString("PostRating_One");
                    break;
                case 2:
                    cssClass = ResourceManager.GetString("PostRating_Two");
                    break;
                case 3:
                    cssClass = ResourceManager.GetString("PostRating_Three");
                    break;
                case 4:
                    cssClass = ResourceManager.GetString("PostRating_Four");
                    break;
                case 5:
                    cssClass = ResourceManager.GetString("PostRating_Five");
                    break;
            }

            if (CurrentVotes > 0)
            {
                if (EnableDetails)
                {
                    // "#.##" formats zero as an empty string, so zero is written as "0"
                    // explicitly. Other values round to two places, for example 3.456 becomes
                    // "3.46", using the current culture.
                    if (CurrentRating == 0)
                        return string.Format(ResourceManager.GetString("PostRating_AltText"), cssClass,"0", CurrentVotes);
                    return string.Format(ResourceManager.GetString("PostRating_AltText"), cssClass, CurrentRating.ToString("#.##"), CurrentVotes);
                }
                else
                {
                    if (CurrentRating == 0)
                        return string.Format(ResourceManager.GetString("Rating_AltText"), cssClass, "0");
                    return string.Format(ResourceManager.GetString("Rating_AltText"), cssClass, CurrentRating.ToString("#.##"));
                }
            }
            else
                return ResourceManager.GetString("Rating_NoRatings");
        }
    }
}
