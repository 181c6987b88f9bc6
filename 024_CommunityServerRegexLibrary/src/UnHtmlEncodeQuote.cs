/*
 * Supplies a Regex that finds each "&quot;", with its own runner. FindFirstChar jumps through the
 * text looking for the closing ';' and checks the five characters before it. Go then confirms the
 * six characters at that position and records them as group 0. Every character is lowered with the
 * current culture before it is compared.
 */
namespace CommunityServer.RegexLibrary{
    using System;
    using System.Text.RegularExpressions;
    
    
    /// <summary>
    ///<p>Finds HTML-encoded double quotes:<c>&amp;quot;</c></p>
    ///</summary>
    public class UnHtmlEncodeQuote : Regex {
        
        /// <summary>
        ///<p>Finds HTML-encoded double quotes:<c>&amp;quot;</c></p>
        ///</summary>
        public UnHtmlEncodeQuote() {
            // Only group 0 exists, so capsize is 1. IgnoreCase also matches "&QUOT;".
            this.pattern = "&quot;";
            this.roptions = RegexOptions.IgnoreCase;
            this.factory = new UnHtmlEncodeQuoteFactory99();
            this.capsize = 1;
            this.InitializeReferences();
        }
    }
    
    internal class UnHtmlEncodeQuoteRunner99 : RegexRunner {
        
        private static char Lower(char ch) {
            return char.ToLower(ch, System.Globalization.CultureInfo.CurrentCulture);
        }
        
        /// <summary>
        /// Rechecks the six characters at runtextpos; on failure, runtextpos stays at pos.
        /// </summary>
        protected override void Go() {
            string runtext_local = this.runtext;
            int pos = this.runtextpos;
            if (this.runtextend - pos >= 6
                && Lower(runtext_local[pos]) == '&'
                && Lower(runtext_local[pos + 1]) == 'q'
                && Lower(runtext_local[pos + 2]) == 'u'
                && Lower(runtext_local[pos + 3]) == 'o'
                && Lower(runtext_local[pos + 4]) == 't'
                && Lower(runtext_local[pos + 5]) == ';') {
                // The match is always exactly six characters long. For "a&quot;b", it spans 1-7.
                this.Capture(0, pos, pos + 6);
                this.runtextpos = pos + 6;
                return;
            }
            this.runtextpos = pos;
        }
        
        /// <summary>
        /// Tests the character five past the candidate start, where the ';' would be. For
        /// "xx&amp;quot;", pos starts at 5 on 'o' and jumps 2 to 7 on ';'. Characters 2 to 6 agree,
        /// so runtextpos becomes 2.
        /// </summary>
        protected override bool FindFirstChar() {
            string text_local = this.runtext;
            int text_end_local = this.runtextend;
            int pos = this.runtextpos + 5;
            while (pos < text_end_local) {
                char chr_0 = Lower(text_local[pos]);
                if (chr_0 == ';') {
                    if (Lower(text_local[pos - 1]) == 't'
                        && Lower(text_local[pos - 2]) == 'o'
                        && Lower(text_local[pos - 3]) == 'u'
                        && Lower(text_local[pos - 4]) == 'q'
                        && Lower(text_local[pos - 5]) == '&') {
                        this.runtextpos = pos - 5;
                        return true;
                    }
                    pos += 1;
                }
                else if (chr_0 == '&') {
                    // Each skip size is the distance from this letter's place in "&quot;" to the
                    // ';'. For '&' that is 5, and for 'q' it is 4.
                    pos += 5;
                }
                else if (chr_0 == 'q') {
                    pos += 4;
                }
                else if (chr_0 == 'u') {
                    pos += 3;
                }
                else if (chr_0 == 'o') {
                    pos += 2;
                }
                else if (chr_0 == 't') {
                    pos += 1;
                }
                else {
                    // A character that does not occur in "&quot;" cannot be part of any match that
                    // covers it, so the whole six-character length is skipped.
                    pos += 6;
                }
            }
            // With no candidate left, runtextpos is set to the text end and false tells the scan
            // to stop.
            this.runtextpos = text_end_local;
            return false;
        }

        protected override void InitTrackCount() {
            this.runtrackcount = 3;
        }
    }
    
    /// <summary>
    /// Creates a new runner for the Regex base; the constructor installs it as the factory.
    /// </summary>
    internal class UnHtmlEncodeQuoteFactory99 : RegexRunnerFactory {
        
        protected override RegexRunner CreateInstance() {
            return new UnHtmlEncodeQuoteRunner99();
        }
    }
}
