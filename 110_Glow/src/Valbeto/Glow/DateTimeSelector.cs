using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Valbeto.Glow
{
    /// <summary>
    /// Lets the user enter a date and time ("yyyy-MM-dd HH:mm"; other forms of the current
    /// culture are read too). An empty entry gives DateTime.MinValue when AllowBlankValues, and
    /// otherwise, like an entry that is no date, leaves the value as it was.
    /// </summary>
    public class DateTimeSelector : WebControl, IPostBackDataHandler
    {
        internal const string Format = "yyyy-MM-dd HH:mm";

        public event EventHandler DateTimeChanged;

        public DateTimeSelector() : base(HtmlTextWriterTag.Input) { }

        public DateTime DateTime
        {
            get { object v = ViewState["DateTime"]; return v == null ? DateTime.MinValue : (DateTime)v; }
            set { ViewState["DateTime"] = value; }
        }

        public bool AllowBlankValues
        {
            get { object v = ViewState["AllowBlankValues"]; return v == null || (bool)v; }
            set { ViewState["AllowBlankValues"] = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Page != null)
                Page.RegisterRequiresPostBack(this);
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null)
                return false;
            DateTime before = DateTime;
            posted = posted.Trim();
            DateTime value;
            if (posted.Length == 0)
            {
                if (AllowBlankValues)
                    DateTime = DateTime.MinValue;
            }
            else if (DateTime.TryParseExact(posted, Format, CultureInfo.InvariantCulture, DateTimeStyles.None, out value)
                || DateTime.TryParse(posted, CultureInfo.CurrentCulture, DateTimeStyles.None, out value))
                DateTime = value;
            return DateTime != before;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            if (DateTimeChanged != null)
                DateTimeChanged(this, EventArgs.Empty);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, DateTime == DateTime.MinValue ? string.Empty : DateTime.ToString(Format, CultureInfo.InvariantCulture));
            base.AddAttributesToRender(writer);
        }
    }
}
