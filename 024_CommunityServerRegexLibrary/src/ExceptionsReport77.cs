/*
 * Matches a lowercase ASCII letter directly followed by an uppercase one, case-sensitively, as in
 * the "tN" of "getName". Both group 0 and group 1 cover the same two characters. FindFirstChar
 * jumps to the next lowercase letter, and Go checks that letter and the one after it. No
 * quantifiers exist, so the only backtrack entries undo captures and pop group starts.
 */
namespace CommunityServer.RegexLibrary {
using System.Text.RegularExpressions;

using System.Reflection.Emit;

    internal class ExceptionsReportRunner77: RegexRunner {
        protected override void Go() {
            ExceptionsReportRunner77 ENGINEINSTANCE = this;
            string Text = runtext;
            int[] runtrack;
            int runtrackpos;
            int[] runstack;
            int runstackpos;
            int pos;
            int beg;
            int end;
            int i;

            beg = runtextbeg;
            end = runtextend;
            pos = runtextpos;
            runtrack = this.runtrack;
            runtrackpos = this.runtrackpos;
            runstack = this.runstack;
            runstackpos = this.runstackpos;

            runtrack[--runtrackpos] = pos;
            runtrack[--runtrackpos] = 0;
            // Two start positions are stacked: the top one is for group 1, the lower for group 0,
            // matching the order in which they are popped below.
            runstack[--runstackpos] = pos;
            runtrack[--runtrackpos] = 1;
            runstack[--runstackpos] = pos;
            runtrack[--runtrackpos] = 1;
            // Each character test first checks pos against end, so a lowercase letter in the last
            // position fails instead of reading past the text.
            if (pos >= end || (!CharInClass(Text[pos++],"\0\u0002\0a{") || pos >= end) || !CharInClass(Text[pos++],"\0\u0002\0A[")) goto L1;
            // Group 1 is captured before group 0 because the inner group closes first. Each
            // capture gets an opcode 2 entry so that backtracking can undo it.
            i = runstack[runstackpos++];
            ENGINEINSTANCE.Capture(1, i, pos);
            runtrack[--runtrackpos] = i;
            runtrack[--runtrackpos] = 2;
            i = runstack[runstackpos++];
            ENGINEINSTANCE.Capture(0, i, pos);
            runtrack[--runtrackpos] = i;
            runtrack[--runtrackpos] = 2;
        L0:
            runtextpos = pos;
            return;
        L1:
            while (true) {
                runtrackpos = this.runtrackpos = runtrackpos;
                runstackpos = this.runstackpos = runstackpos;
                EnsureStorage();
                runtrackpos = this.runtrackpos;
                runstackpos = this.runstackpos;
                runtrack = this.runtrack;
                runstack = this.runstack;
                switch (runtrack[runtrackpos++]) {
                case 0 :
                    break;
                case 1 :
                    runstackpos++;
                    continue;
                case 2 :
                    runstack[--runstackpos] = runtrack[runtrackpos++];
                    Uncapture();
                    continue;
                }
                pos = runtrack[runtrackpos++];
                goto L0;
            }
        }

        protected override bool FindFirstChar() {
            int pos = runtextpos;
            string Text = runtext;
            int max = runtextend - pos;
            if (max > 0) {
                while (true) {
                    // Only the first character's class is tested here; the uppercase letter after
                    // it is left for Go.
                    if (CharInClass(Text[pos++],"\0\u0002\0a{")) {
                        pos--;
                        runtextpos = pos;
                        return true;
                    }
                    if ((--max) <= 0) break;
                }
                runtextpos = runtextend;
            }
            return false;
        }

        protected override void InitTrackCount() {
            runtrackcount = 5;
        }
    }

    internal class ExceptionsReportFactory77: RegexRunnerFactory {
        protected override RegexRunner CreateInstance() {
            return new ExceptionsReportRunner77();
        }
    }

    public class ExceptionsReport: Regex {

        /// <summary>
        /// RegexOptions.None keeps the match case-sensitive, which the two letter classes rely on.
        /// </summary>
        public ExceptionsReport() {
            pattern = "([a-z][A-Z])";
            roptions = RegexOptions.None;
            factory = new ExceptionsReportFactory77();
            capsize = 2;
            InitializeReferences();
        }
    }
}
