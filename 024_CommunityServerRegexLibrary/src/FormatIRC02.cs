/*
 * Supplies a Regex for the pattern below, with its own runner doing the matching. FindFirstChar
 * skips ahead to a newline followed by "/me". Go then checks the word boundary and calls
 * MatchRest, which grows the middle group one character at a time. MatchTail requires the closing
 * newline and records every capture. Case is ignored by lowering each text character before
 * comparing it.
 */
namespace CommunityServer.RegexLibrary{
    using System;
    using System.Text.RegularExpressions;
    
    
    /// <summary>
    ///<p>Finds the<c>/me</c>commands in IRC text.</p>
    ///<p>Matches text that starts with</p><list type="bullet"><item>
    ///<c>New Line/me</c>
    ///</item></list><p>and ends with</p><list type="bullet"><item>
    ///<c>New Line</c>
    ///</item></list>
    ///</summary>
    public class FormatIRC02 : Regex {
        
        /// <summary>
        ///<p>Finds the<c>/me</c>commands in IRC text.</p>
        ///<p>Matches text that starts with</p><list type="bullet"><item>
        ///<c>New Line/me</c>
        ///</item></list><p>and ends with</p><list type="bullet"><item>
        ///<c>New Line</c>
        ///</item></list>
        ///</summary>
        public FormatIRC02() {
            // Group 1 is the newline plus "/me" at a word boundary, group 2 is the lazy body and
            // group 3 is the closing newline, so capsize is 4 once group 0 is counted.
            this.pattern = "(\\n/me\\b)(.*?|\\n)(\\n)";
            this.roptions = RegexOptions.IgnoreCase;
            this.factory = new FormatIRC02Factory98();
            this.capsize = 4;
            this.InitializeReferences();
        }
    }
    
    internal class FormatIRC02Runner98 : RegexRunner {
        
        private static char Lower(char ch) {
            return char.ToLower(ch, System.Globalization.CultureInfo.CurrentCulture);
        }
        
        /// <summary>
        /// Tries one match starting exactly at runtextpos. On success, MatchTail has already set
        /// the captures and moved runtextpos past the match; otherwise runtextpos is put back to
        /// start.
        /// </summary>
        protected override void Go() {
            string runtext_local = this.runtext;
            int start = this.runtextpos;
            int end = this.runtextend;
            
            // Group 1: new line followed by "/me" and a word boundary.
            if (end - start >= 4
                && Lower(runtext_local[start]) == '\n'
                && Lower(runtext_local[start + 1]) == '/'
                && Lower(runtext_local[start + 2]) == 'm'
                && Lower(runtext_local[start + 3]) == 'e'
                && this.IsBoundary(start + 4, this.runtextbeg, end)
                && this.MatchRest(start, start + 4)) {
                return;
            }
            
            this.runtextpos = start;
        }
        
        /// <summary>
        /// Gets the shortest body by asking MatchTail at each position from groupOneEnd onward, up
        /// to the end of the text. For "\n/me waves\n", group 1 ends at 4 and the first success is
        /// at 10, so the body is " waves".
        /// </summary>
        private bool MatchRest(int start, int groupOneEnd) {
            string runtext_local = this.runtext;
            int end = this.runtextend;
            
            // First alternative of group 2: as few characters as possible, new lines excluded.
            int pos = groupOneEnd;
            while (true) {
                if (this.MatchTail(start, groupOneEnd, pos))
                    return true;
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
        
        /// <summary>
        /// Succeeds only when a newline sits at groupTwoEnd. It then records groups 1 to 3 and
        /// group 0, and puts runtextpos after that newline so the next scan resumes past the match.
        /// </summary>
        private bool MatchTail(int start, int groupOneEnd, int groupTwoEnd) {
            string runtext_local = this.runtext;
            if (groupTwoEnd >= this.runtextend || Lower(runtext_local[groupTwoEnd]) != '\n')
                return false;
            int groupThreeEnd = groupTwoEnd + 1;
            
            this.Capture(1, start, groupOneEnd);
            this.Capture(2, groupOneEnd, groupTwoEnd);
            this.Capture(3, groupTwoEnd, groupThreeEnd);
            this.Capture(0, start, groupThreeEnd);
            this.runtextpos = groupThreeEnd;
            return true;
        }
        
        /// <summary>
        /// Tests the 'e' that ends "\n/me" and compares backwards. A character's skip is its
        /// distance from the end of "\n/me", and any other character skips 4. For "ab\n/me", pos
        /// starts at 3 on '/' and jumps 2 to 5 on 'e'. The three earlier characters agree, so
        /// runtextpos becomes 2.
        /// </summary>
        protected override bool FindFirstChar() {
            string text_local = this.runtext;
            int text_end_local = this.runtextend;
            // Starting three past runtextpos keeps pos - 3 from reaching before the search start.
            int pos = this.runtextpos + 3;
            while (pos < text_end_local) {
                char chr_0 = Lower(text_local[pos]);
                if (chr_0 == 'e') {
                    if (Lower(text_local[pos - 1]) == 'm'
                        && Lower(text_local[pos - 2]) == '/'
                        && Lower(text_local[pos - 3]) == '\n') {
                        this.runtextpos = pos - 3;
                        return true;
                    }
                    pos += 1;
                }
                else if (chr_0 == '\n') {
                    pos += 3;
                }
                else if (chr_0 == '/') {
                    pos += 2;
                }
                else if (chr_0 == 'm') {
                    pos += 1;
                }
                else {
                    pos += 4;
                }
            }
            // No candidate remains, so the search is left at the end of the text.
            this.runtextpos = text_end_local;
            return false;
        }

        protected override void InitTrackCount() {
            this.runtrackcount = 12;
        }
    }
    
    /// <summary>
    /// Creates new runners for this pattern; the constructor installs it as the Regex factory.
    /// </summary>
    internal class FormatIRC02Factory98 : RegexRunnerFactory {
        
        protected override RegexRunner CreateInstance() {
            return new FormatIRC02Runner98();
        }
    }
}
