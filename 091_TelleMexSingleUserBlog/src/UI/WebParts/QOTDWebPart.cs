/*
 * Shows one quote a day from a list kept in page personalization. AddQuote marks the part dirty
 * both through SetPersonalizationDirty and through IsDirty, so the web part manager calls Save,
 * which stores the list under the "Quotes" key. Load restores the list from that key on later
 * requests. Rendering picks the quote for today and HTML-encodes both of its texts.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;

namespace TelleMex.SingleUserBlog.UI.WebParts
{
    /// <summary>
    /// Quote of the day: shows one quote of its list, a different one each day, and keeps the
    /// list with the page's personalization. Quotes are added through QOTDEditorPart.
    /// </summary>
    public class QOTDWebPart : WebPart, IPersonalizable
    {
        private List<QuoteData> _quotes = new List<QuoteData>();
        private bool _isDirty = false;

        public override string Title
        {
            get { return String.IsNullOrEmpty(base.Title) ? "Quote of the Day" : base.Title; }
            set { base.Title = value; }
        }

        public List<QuoteData> Quotes
        {
            get { return _quotes; }
            set { _quotes = value; }
        }

        public void AddQuote(QuoteData quote)
        {
            SetPersonalizationDirty();
            _isDirty = true;
            Quotes.Add(quote);
        }

        /// <summary>
        /// The quote for a day: the list is walked one quote per day of the year. Null when the list
        /// is empty.
        /// </summary>
        public QuoteData GetQuoteOfTheDay(DateTime day)
        {
            if (Quotes.Count == 0)
                return null;
            // DayOfYear runs from 1 to 366. With 3 quotes, 1 January gives index 1 and 3 January
            // gives index 0. Across a year end the sequence can repeat or jump: 31 December of a
            // 365-day year gives 2, then 1 January gives 1 again.
            return Quotes[day.DayOfYear % Quotes.Count];
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            QuoteData quote = GetQuoteOfTheDay(DateTime.Today);
            if (quote != null)
            {
                // Encoding keeps any markup in a quote or attribution from being rendered as HTML.
                writer.Write(String.Format("<blockquote>{0}</blockquote><p>{1}</p>",
                    HttpUtility.HtmlEncode(quote.Quote), HttpUtility.HtmlEncode(quote.AttributedTo)));
            }
        }

        public override EditorPartCollection CreateEditorParts()
        {
            QOTDEditorPart editorPart = new QOTDEditorPart();
            // The editor's ID is built from this part's ID, so each quote part on the page gets
            // its own editor ID.
            editorPart.ID = this.ID + "_addQuotePart";
            editorPart.Title = "Add New Quote";
            return new EditorPartCollection(new EditorPart[] { editorPart });
        }

        #region IPersonalizable Members
        public bool IsDirty
        {
            get { return _isDirty; }
        }

        public void Load(PersonalizationDictionary state)
        {
            PersonalizationEntry pe = state["Quotes"];
            // The stored list replaces the current one wholesale. When nothing was stored, the
            // initial empty list stays.
            if (pe != null)
                Quotes = (List<QuoteData>)pe.Value;
        }

        public void Save(PersonalizationDictionary state)
        {
            // Without a page or a web part manager nothing is written, so the list is not saved on
            // that call.
            if (this.Page != null)
            {
                WebPartManager manager = WebPartManager.GetCurrentWebPartManager(this.Page);
                if (manager != null)
                    state["Quotes"] = new PersonalizationEntry(Quotes, manager.Personalization.Scope);
            }
        }
        #endregion

        [Serializable]
        public class QuoteData
        {
            private string _quote;
            private string _attributedTo;

            public QuoteData() { }

            public QuoteData(string quote, string attributedTo)
            {
                _quote = quote;
                _attributedTo = attributedTo;
            }

            public string Quote
            {
                get { return _quote; }
                set { _quote = value; }
            }

            public string AttributedTo
            {
                get { return _attributedTo; }
                set { _attributedTo = value; }
            }
        }
    }
}
