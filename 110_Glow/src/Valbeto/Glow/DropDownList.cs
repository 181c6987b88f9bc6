using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Valbeto.Glow
{
    /// <summary>An entry of a Glow DropDownList: markup shown in the open list, plain text and value.</summary>
    [Serializable]
    public class DropDownListItem
    {
        private string html;
        private string text;
        private string value;

        public DropDownListItem() { }

        public DropDownListItem(string html, string text, string value)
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
    /// A drop-down list whose entries carry markup as well as text. It posts its value as a plain
    /// select element; the page reaches it from script as window[ClientID] with GetValue() and
    /// SetValue(value).
    /// </summary>
    public class DropDownList : WebControl, IPostBackDataHandler
    {
        private List<DropDownListItem> items = new List<DropDownListItem>();
        private int selectedIndex = -1;

        public event EventHandler SelectedIndexChanged;

        public DropDownList() : base(HtmlTextWriterTag.Select) { }

        public List<DropDownListItem> Items { get { return items; } }

        /// <summary>Whether the selected entry shows its markup (else its text) when the list is closed.</summary>
        public bool ShowHtmlWhenSelected
        {
            get { object v = ViewState["ShowHtmlWhenSelected"]; return v == null || (bool)v; }
            set { ViewState["ShowHtmlWhenSelected"] = value; }
        }

        /// <summary>Width in pixels of the open list (0: as wide as the control).</summary>
        public int SelectListWidth
        {
            get { object v = ViewState["SelectListWidth"]; return v == null ? 0 : (int)v; }
            set { ViewState["SelectListWidth"] = value; }
        }

        /// <summary>Height in pixels of the open list (0: as high as its entries).</summary>
        public int SelectListHeight
        {
            get { object v = ViewState["SelectListHeight"]; return v == null ? 0 : (int)v; }
            set { ViewState["SelectListHeight"] = value; }
        }

        public int SelectedIndex
        {
            get { return selectedIndex < items.Count ? selectedIndex : -1; }
            set { selectedIndex = value < -1 || value >= items.Count ? -1 : value; }
        }

        public DropDownListItem SelectedItem
        {
            get { return SelectedIndex < 0 ? null : items[SelectedIndex]; }
        }

        /// <summary>Value of the selected entry ("" with none); setting selects the entry with that value, or none.</summary>
        public string SelectedValue
        {
            get { return SelectedItem == null ? string.Empty : SelectedItem.Value; }
            set { selectedIndex = items.FindIndex(delegate(DropDownListItem i) { return i.Value == value; }); }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Page != null)
                Page.RegisterRequiresPostBack(this);
        }

        protected override object SaveViewState()
        {
            return new object[] { base.SaveViewState(), items.ToArray(), selectedIndex };
        }

        protected override void LoadViewState(object savedState)
        {
            object[] state = (object[])savedState;
            base.LoadViewState(state[0]);
            items = new List<DropDownListItem>((DropDownListItem[])state[1]);
            selectedIndex = (int)state[2];
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null)
                return false;
            int index = items.FindIndex(delegate(DropDownListItem i) { return i.Value == posted; });
            if (index == selectedIndex)
                return false;
            selectedIndex = index;
            return true;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            if (SelectedIndexChanged != null)
                SelectedIndexChanged(this, EventArgs.Empty);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            base.AddAttributesToRender(writer);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null)
                ClientScripts.RegisterStartupScript(this, typeof(DropDownList), ClientID, string.Format(
                    "window['{0}'] = {{ GetValue : function() {{ return document.getElementById('{0}').value; }}, SetValue : function(v) {{ document.getElementById('{0}').value = v; }}, showHtmlWhenSelected : {1}, selectListWidth : {2}, selectListHeight : {3} }};",
                    WebControlUtils.EncodeForJavaScript(ClientID), ShowHtmlWhenSelected.ToString().ToLower(), SelectListWidth, SelectListHeight), true);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            for (int i = 0; i < items.Count; i++)
            {
                writer.WriteBeginTag("option");
                writer.WriteAttribute("value", items[i].Value ?? string.Empty, true);
                if (i == SelectedIndex)
                    writer.WriteAttribute("selected", "selected");
                writer.Write(HtmlTextWriter.TagRightChar);
                HttpUtility.HtmlEncode(items[i].Text ?? string.Empty, writer);
                writer.WriteEndTag("option");
            }
        }
    }
}
