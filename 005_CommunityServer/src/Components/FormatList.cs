using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Specialized;


namespace CommunityServer.Components
{
	/// <summary>
	/// Formatlist provides for a simple way to format a string.
    /// Using words in brackets [word] that match the text added using the Add method,
    /// a string will be formatted by replacing all occurrences of the name with the 
    /// text value.
    /// </summary>
	public class FormatList
	{
        private NameValueCollection nvc = new NameValueCollection();

        public FormatList()
        {
        }

        public void Add(string name, string value)
        {
            // The name is stored as its bracketed pattern. NameValueCollection keys ignore case,
            // and adding the same name twice joins both values with a comma, so "a" then "b" gives
            // "a,b".
            nvc.Add(FormatName(name),value);
        }

        
        private static string FormatName(string name)
        {
            // "name" becomes \[name\], which matches the literal text [name]. Characters inside
            // the name keep their regex meaning.
            return string.Format(@"\[{0}\]",name);
        }

        public string Format(string text)
        {
            // With nothing added, the text comes back unchanged and no regex is built.
            if(nvc.Count == 0)
            {
                return text;
            }
            foreach(string key in nvc.AllKeys)
            {
                    string val = nvc[key];
                    // A name added only with null values stays in the text as it is.
                    if(val != null)
                    {
                        text = SafeRegexReplace(text,key,val);
                    }
            }
            return text;
        }

        /// <summary>
        /// Replaces every occurrence of [name] in the input with the given text, in a safe way;
        /// any "$" in the replacement text is inserted literally instead of being
        /// interpreted as part of a regex replacement rule.
        /// </summary>
        /// <param name="input">Search string</param>
        /// <param name="name">Name of the placeholder to replace</param>
        /// <param name="text">Value to replace with</param>
        public static string Format(string input, string name, string text)
        {
            return SafeRegexReplace(input,FormatName(name),text);
        }

        /// <summary>
        /// This is a safe replacement function that inserts the replacement string literally, so "$" symbols are kept as they are
        /// </summary>
        private static string SafeRegexReplace(string input, string pattern, string replacement) 
        {  
            StringBuilder result = new StringBuilder();

            int i = 0;
            // Matching ignores case, so [Name] and [NAME] are both replaced.
            Regex r = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
            Match m = r.Match(input);
            // A failed match has an empty Value and ends the loop. The bracketed pattern can never
            // match empty text.
            while(m.Value != string.Empty)
            {
                if(i != m.Index)
                {
                    result.Append(input.Substring(i,m.Index-i));
                }
                result.Append(replacement);
                i = m.Index + m.Length;
                // The search resumes after the replaced span in the input, so replacement text is
                // never rescanned.
                m = r.Match(input,i);
            }
            // Copies whatever follows the last match. Input with no match comes back whole.
            if(i < input.Length)
            {
                result.Append(input.Substring(i));
            }
            return result.ToString();
        }
	}
}
