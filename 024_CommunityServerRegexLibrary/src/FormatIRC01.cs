namespace CommunityServer.RegexLibrary{
    using System;
    using System.Text.RegularExpressions;
    
    
    /// <summary>
    ///<p>Finds the<c>/me</c>commands in IRC text.</p>
    ///<p>Matches text that starts with one of the following</p><list type="bullet"><item>
    ///<c>&gt;/me</c>
    ///</item><item>
    ///<c>New Line&gt;/me</c>
    ///</item></list><p>and ends with one of the following:</p><list type="bullet"><item>
    ///<c>New Line</c>
    ///</item><item>
    ///<c>&lt;New Line</c>
    ///</item><item>
    ///<c>&lt;</c>
    ///</item></list>
    ///</summary>
    public class FormatIRC01 : Regex {
        
        /// <summary>
        ///<p>Finds the<c>/me</c>commands in IRC text.</p>
        ///<p>Matches text that starts with one of the following</p><list type="bullet"><item>
        ///<c>&gt;/me</c>
        ///</item><item>
        ///<c>New Line&gt;/me</c>
        ///</item></list><p>and ends with one of the following:</p><list type="bullet"><item>
        ///<c>New Line</c>
        ///</item><item>
        ///<c>&lt;New Line</c>
        ///</item><item>
        ///<c>&lt;</c>
        ///</item></list>
        ///</summary>
        public FormatIRC01() {
            // Group 1 is the opening, group 2 the lazy body and group 3 the closing. IgnoreCase
            // applies to the letters of "/me".
            this.pattern = "(>/me\\b|\\n>/me)(.*?|\\n)(<|\\n|<\\n)";
            this.roptions = RegexOptions.IgnoreCase;
            this.factory = new FormatIRC01Factory97();
            // One slot for the whole match (group 0) plus one for each of the three numbered
            // groups.
            this.capsize = 4;
            this.InitializeReferences();
        }
    }
    
    internal class FormatIRC01Runner97 : RegexRunner {
        
        /// <summary>
        /// IgnoreCase is honoured by lowering each input character with the current culture before
        /// comparing it to lower-case literals.
        /// </summary>
        private static char Lower(char ch) {
            return char.ToLower(ch, System.Globalization.CultureInfo.CurrentCulture);
        }
        
        protected override void Go() {
            string runtext_local = this.runtext;
            int start = this.runtextpos;
            int end = this.runtextend;
            
            // First alternative of group 1: ">/me" followed by a word boundary.
            if (end - start >= 4
                && Lower(runtext_local[start]) == '>'
                && Lower(runtext_local[start + 1]) == '/'
                && Lower(runtext_local[start + 2]) == 'm'
                && Lower(runtext_local[start + 3]) == 'e'
                && this.IsBoundary(start + 4, this.runtextbeg, end)
                && this.MatchRest(start, start + 4)) {
                // A full match has already been captured and runtextpos moved past it.
                return;
            }
            
            // Second alternative of group 1: new line followed by ">/me".
            if (end - start >= 5
                && Lower(runtext_local[start]) == '\n'
                && Lower(runtext_local[start + 1]) == '>'
                && Lower(runtext_local[start + 2]) == '/'
                && Lower(runtext_local[start + 3]) == 'm'
                && Lower(runtext_local[start + 4]) == 'e'
                && this.MatchRest(start, start + 5)) {
                return;
            }
            
            // On failure runtextpos is put back to the start, so the caller can resume the scan
            // one character further on.
            this.runtextpos = start;
        }
        
        private bool MatchRest(int start, int groupOneEnd) {
            string runtext_local = this.runtext;
            int end = this.runtextend;
            
            // First alternative of group 2: as few characters as possible, new lines excluded.
            int pos = groupOneEnd;
            // The tail is tried before each character is consumed, so the shortest body wins. For
            // ">/me hi<", group 1 spans 0-4, group 2 spans 4-7 (" hi") and group 3 spans 7-8.
            while (true) {
                if (this.MatchTail(start, groupOneEnd, pos))
                    return true;
                // The body may run to the end of the input but never across a new line.
                if (pos >= end || Lower(runtext_local[pos]) == '\n')
                    break;
                pos++;
            }
            
            // Second alternative of group 2: a single new line.
            if (groupOneEnd < end
                && Lower(runtext_local[groupOneEnd]) == '\n'
                && this.MatchTail(start, groupOneEnd, groupOneEnd + 1)) {
                return true;
            }
            return false;
        }
        
        private bool MatchTail(int start, int groupOneEnd, int groupTwoEnd) {
            string runtext_local = this.runtext;
            int end = this.runtextend;
            int groupThreeEnd;
            
            // The one-character closing is tried before "<" plus new line. A "<" that is followed
            // by a new line therefore ends the match at the "<", and the new line is left out.
            if (groupTwoEnd < end && RegexRunner.CharInClass(Lower(runtext_local[groupTwoEnd]), "\0\u0004\0\n\u000b<=")) {
                groupThreeEnd = groupTwoEnd + 1;
            }
            else if (end - groupTwoEnd >= 2
                && Lower(runtext_local[groupTwoEnd]) == '<'
                && Lower(runtext_local[groupTwoEnd + 1]) == '\n') {
                groupThreeEnd = groupTwoEnd + 2;
            }
            else {
                return false;
            }
            
            // All groups are recorded only once the closing has matched, so a failed attempt
            // leaves no partial captures.
            this.Capture(1, start, groupOneEnd);
            this.Capture(2, groupOneEnd, groupTwoEnd);
            this.Capture(3, groupTwoEnd, groupThreeEnd);
            this.Capture(0, start, groupThreeEnd);
            // The next search starts right after the closing character or characters.
            this.runtextpos = groupThreeEnd;
            return true;
        }
        
        protected override bool FindFirstChar() {
            int pos = this.runtextpos;
            string text_local = this.runtext;
            int text_end_local = this.runtextend;
            // An empty remaining range cannot hold a match.
            if (text_end_local - pos <= 0)
                return false;
            while (pos < text_end_local) {
                // This finds the next character that can start either alternative of group 1.
                if (RegexRunner.CharInClass(Lower(text_local[pos]), "\0\u0004\0\n\u000b>?")) {
                    this.runtextpos = pos;
                    return true;
                }
                pos++;
            }
            // No candidate was found. The position is moved to the end so the search stops.
            this.runtextpos = text_end_local;
            return false;
        }

        protected override void InitTrackCount() {
            // This is the initial size of the backtracking stack.
            this.runtrackcount = 16;
        }
    }
    
    internal class FormatIRC01Factory97 : RegexRunnerFactory {
        
        protected override RegexRunner CreateInstance() {
            return new FormatIRC01Runner97();
        }
    }
}
