using System;
using System.Text.RegularExpressions;

namespace CommunityServer.Components
{
    #region helper classes
    /// <summary>
    /// Delimited String Converter
    /// </summary>
    public class TextToken : ITextToken
    {
        /// <summary>
        /// Token goes into the pattern as written, so regex characters in it act as pattern syntax.
        /// With FormatText, "faq" matches "[faq]" or "[FAQ]".
        /// </summary>
        public virtual string Pattern { get { return @"\[" + Token + @"\]";} }

        /// <summary>
        /// Applies the search and replace on the input text
        /// </summary>
        /// <param name="textToFormat">Input text to apply the pattern to</param>
        /// <returns></returns>
        public virtual string FormatText(string textToFormat)
        {
            // Link and Text go into the replacement as written, so "$" in them is read as
            // substitution syntax.
            if (!Globals.IsNullorEmpty(Link))
                return Regex.Replace(textToFormat, Pattern, @"<a href=""" + Link + @""">" + Text + @"</a>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            // With no link, the token becomes plain Text.
            return Regex.Replace(textToFormat, Pattern, Text, RegexOptions.IgnoreCase | RegexOptions.Compiled);
        }

        private string _token;
        private string _link;
        private string _text;
        private int _tokenid;
        private int _sectionid;


        /// <summary>
        /// SectionID
        /// </summary>
        public int SectionID
        {
            get { return _sectionid; }
            set { _sectionid = value; }
        }

        /// <summary>
        /// TokenID
        /// </summary>
        public int TokenID
        {
            get { return _tokenid; }
            set { _tokenid = value; }
        }


        /// <summary>
        /// Token
        /// </summary>
        public string Token
        {
            get { return _token; }
            set { _token = value; }
        }

        /// <summary>
        /// Link
        /// </summary>
        public string Link
        {
            get { return _link; }
            set { _link = value; }
        }

        /// <summary>
        /// Text
        /// </summary>
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }
    }

    #endregion
}
