using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Valbeto.Glow
{
    /// <summary>An entry of an OrderedList: markup shown, plain text and value.</summary>
    [Serializable]
    public class OrderedListItem
    {
        private string html;
        private string text;
        private string value;

        public OrderedListItem() { }

        public OrderedListItem(string html, string text, string value)
        {
            this.html = html;
            this.text = text;
            this.value = value;
        }

        public string Html { get { return html; } set { html = value; } }
        public string Text { get { return text; } set { text = value; } }
        public string Value { get { return value; } set { this.value = value; } }
    }

    /// <summary>
    /// A list whose entries the user may reorder or delete (with the buttons enabled). The order
    /// goes back to the server in a hidden field holding the item values, one per line; entries
    /// whose value is missing from it are deleted, and OrderChanged is raised when it differs.
    /// </summary>
    public class OrderedList : WebControl, IPostBackDataHandler
    {
        private List<OrderedListItem> items = new List<OrderedListItem>();

        public event EventHandler OrderChanged;

        public OrderedList() : base(HtmlTextWriterTag.Div) { }

        public List<OrderedListItem> Items { get { return items; } }

        public bool EnableDeleteButton
        {
            get { object v = ViewState["EnableDeleteButton"]; return v != null && (bool)v; }
            set { ViewState["EnableDeleteButton"] = value; }
        }

        public bool EnableMoveUpButton
        {
            get { object v = ViewState["EnableMoveUpButton"]; return v != null && (bool)v; }
            set { ViewState["EnableMoveUpButton"] = value; }
        }

        public bool EnableMoveDownButton
        {
            get { object v = ViewState["EnableMoveDownButton"]; return v != null && (bool)v; }
            set { ViewState["EnableMoveDownButton"] = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Page != null)
                Page.RegisterRequiresPostBack(this);
        }

        protected override object SaveViewState()
        {
            return new object[] { base.SaveViewState(), items.ToArray() };
        }

        protected override void LoadViewState(object savedState)
        {
            object[] state = (object[])savedState;
            base.LoadViewState(state[0]);
            items = new List<OrderedListItem>((OrderedListItem[])state[1]);
        }

        /// <summary>The value of the order field for the current items.</summary>
        private string OrderValue()
        {
            List<string> values = items.ConvertAll(delegate(OrderedListItem i) { return i.Value; });
            return string.Join("\n", values.ToArray());
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null)
                return false;
            string before = OrderValue();

            List<OrderedListItem> ordered = new List<OrderedListItem>();
            foreach (string value in posted.Replace("\r", "").Split('\n'))
            {
                OrderedListItem item = items.Find(delegate(OrderedListItem i) { return i.Value == value && !ordered.Contains(i); });
                if (item != null)
                    ordered.Add(item);
            }
            items = ordered;
            return OrderValue() != before;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            if (OrderChanged != null)
                OrderChanged(this, EventArgs.Empty);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<ol id=\"{0}_items\">", ClientID);
            foreach (OrderedListItem item in items)
            {
                writer.WriteBeginTag("li");
                writer.WriteAttribute("title", item.Text ?? string.Empty, true);
                writer.Write(HtmlTextWriter.TagRightChar);
                writer.Write(item.Html);
                writer.WriteEndTag("li");
            }
            writer.Write("</ol>");
            writer.WriteBeginTag("input");
            writer.WriteAttribute("type", "hidden");
            writer.WriteAttribute("id", ClientID + "_order");
            writer.WriteAttribute("name", UniqueID);
            writer.WriteAttribute("value", OrderValue(), true);
            writer.Write(HtmlTextWriter.SelfClosingTagEnd);
            ClientScripts.RegisterStartupScript(this, typeof(OrderedList), ClientID, string.Format(
                "window['{0}'] = {{ orderField : '{0}_order', deleteButton : {1}, moveUpButton : {2}, moveDownButton : {3} }};",
                WebControlUtils.EncodeForJavaScript(ClientID), EnableDeleteButton.ToString().ToLower(), EnableMoveUpButton.ToString().ToLower(), EnableMoveDownButton.ToString().ToLower()), true);
        }
    }
}
