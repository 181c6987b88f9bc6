namespace Valbeto.DynamicConfiguration.Components
{
    /// <summary>
    /// The kind of value a configuration property holds; it picks the editing control and how the
    /// value is stored and read.
    /// </summary>
    public enum PropertyType
    {
        /// <summary>A line of text, stored encoded by the configuration data.</summary>
        String,
        /// <summary>A line of text (same as String).</summary>
        Text,
        /// <summary>Several lines of plain text.</summary>
        LargeString,
        /// <summary>Plain text that is shown as is, not as markup.</summary>
        PlainText,
        /// <summary>A whole number.</summary>
        Int,
        /// <summary>A whole number (same as Int).</summary>
        Integer,
        Bool,
        /// <summary>Markup, stored as entered.</summary>
        Html,
        /// <summary>Markup, stored as entered (same as Html).</summary>
        HtmlString,
        /// <summary>Markup that goes into the body of a page, stored as entered.</summary>
        HtmlBody,
        /// <summary>Regular expressions, one per line.</summary>
        RegEx,
        /// <summary>An absolute or site-relative address.</summary>
        Url
    }
}
