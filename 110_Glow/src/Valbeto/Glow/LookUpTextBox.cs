using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Valbeto.Glow
{
    /// <summary>A chosen entry of a LookUpTextBox: the text shown and the value it stands for.</summary>
    [Serializable]
    public class LookUpTextBoxLookUp
    {
        private string text;
        private string value;

        public LookUpTextBoxLookUp(string text, string value)
        {
            this.text = text;
            this.value = value;
        }

        public string Text { get { return text; } set { text = value; } }
        public string Value { get { return value; } set { this.value = value; } }
    }

    /// <summary>
    /// A text box in which the user picks entries (looked up while typing by the page's
    /// OnGetLookUpsClientFunction). The chosen values are posted separated by ValueDelimiter;
    /// duplicates are dropped unless EnableDuplicates, and at most MaximumValues (0: no limit)
    /// are kept. Texts of entries seen before are kept.
    /// </summary>
    public class LookUpTextBox : WebControl, IPostBackDataHandler
    {
        private List<LookUpTextBoxLookUp> lookUps = new List<LookUpTextBoxLookUp>();

        public LookUpTextBox() : base(HtmlTextWriterTag.Input) { }

        public List<LookUpTextBoxLookUp> LookUps { get { return lookUps; } }

        public char ValueDelimiter
        {
            get { object v = ViewState["ValueDelimiter"]; return v == null ? ',' : (char)v; }
            set { ViewState["ValueDelimiter"] = value; }
        }

        public bool EnableDuplicates
        {
            get { object v = ViewState["EnableDuplicates"]; return v != null && (bool)v; }
            set { ViewState["EnableDuplicates"] = value; }
        }

        public int MaximumValues
        {
            get { object v = ViewState["MaximumValues"]; return v == null ? 0 : (int)v; }
            set { ViewState["MaximumValues"] = value; }
        }

        public string OnGetLookUpsClientFunction
        {
            get { return WebControlUtils.GetStringFromViewState(ViewState, "OnGetLookUpsClientFunction", string.Empty); }
            set { ViewState["OnGetLookUpsClientFunction"] = value; }
        }

        public string OnChangeClientFunction
        {
            get { return WebControlUtils.GetStringFromViewState(ViewState, "OnChangeClientFunction", string.Empty); }
            set { ViewState["OnChangeClientFunction"] = value; }
        }

        /// <summary>The chosen values joined by ValueDelimiter.</summary>
        public string DelimitedValues
        {
            get
            {
                List<string> values = lookUps.ConvertAll(delegate(LookUpTextBoxLookUp l) { return l.Value; });
                return string.Join(ValueDelimiter.ToString(), values.ToArray());
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Page != null)
                Page.RegisterRequiresPostBack(this);
        }

        protected override object SaveViewState()
        {
            return new object[] { base.SaveViewState(), lookUps.ToArray() };
        }

        protected override void LoadViewState(object savedState)
        {
            object[] state = (object[])savedState;
            base.LoadViewState(state[0]);
            lookUps = new List<LookUpTextBoxLookUp>((LookUpTextBoxLookUp[])state[1]);
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null)
                return false;
            string before = DelimitedValues;
            List<LookUpTextBoxLookUp> chosen = new List<LookUpTextBoxLookUp>();
            foreach (string part in posted.Split(ValueDelimiter))
            {
                string value = part.Trim();
                if (value.Length == 0)
                    continue;
                if (!EnableDuplicates && chosen.Exists(delegate(LookUpTextBoxLookUp l) { return string.Equals(l.Value, value, StringComparison.OrdinalIgnoreCase); }))
                    continue;
                if (MaximumValues > 0 && chosen.Count >= MaximumValues)
                    break;
                LookUpTextBoxLookUp known = lookUps.Find(delegate(LookUpTextBoxLookUp l) { return l.Value == value; });
                chosen.Add(known ?? new LookUpTextBoxLookUp(value, value));
            }
            lookUps = chosen;
            return DelimitedValues != before;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, DelimitedValues);
            base.AddAttributesToRender(writer);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null)
                ClientScripts.RegisterStartupScript(this, typeof(LookUpTextBox), ClientID, string.Format(
                    "window['{0}'] = {{ delimiter : '{1}', enableDuplicates : {2}, maximumValues : {3}, getLookUps : {4}, onChange : {5} }};",
                    WebControlUtils.EncodeForJavaScript(ClientID), WebControlUtils.EncodeForJavaScript(ValueDelimiter.ToString()), EnableDuplicates.ToString().ToLower(), MaximumValues,
                    OnGetLookUpsClientFunction == string.Empty ? "null" : OnGetLookUpsClientFunction,
                    OnChangeClientFunction == string.Empty ? "null" : OnChangeClientFunction), true);
        }
    }
}
