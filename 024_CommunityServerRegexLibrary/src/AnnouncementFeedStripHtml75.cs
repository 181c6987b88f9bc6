/*
 * Finds HTML-like tags with the case-insensitive pattern "<[^>]*?>", one '<' through the nearest
 * following '>'. The public Regex subclass sets the pattern, options and factory, and the factory
 * gives out runner instances. In each runner, FindFirstChar skips ahead to the next '<', then Go
 * tries a match at that spot. Go pushes undo entries onto runtrack and group start positions onto
 * runstack. On failure it pops those entries to retry with one more tag character or to give up at
 * this start.
 */
namespace CommunityServer.RegexLibrary {
using System;
using System.Globalization;
using System.Text.RegularExpressions;

using System.Reflection.Emit;

    internal class AnnouncementFeedStripHtmlRunner75: RegexRunner {
        protected override void Go() {
            AnnouncementFeedStripHtmlRunner75 ENGINEINSTANCE = this;
            string Text = runtext;
            int[] runtrack;
            int runtrackpos;
            int[] runstack;
            int runstackpos;
            int pos;
            int beg;
            int end;
            int safebump;
            int sys__temp;

            beg = runtextbeg;
            end = runtextend;
            pos = runtextpos;
            runtrack = this.runtrack;
            runtrackpos = this.runtrackpos;
            runstack = this.runstack;
            runstackpos = this.runstackpos;

            // Opcode 0 over the start position marks the bottom of the backtrack trail, and opcode
            // 1 discards the group-0 start pushed just before it.
            runtrack[--runtrackpos] = pos;
            runtrack[--runtrackpos] = 0;
            runstack[--runstackpos] = pos;
            runtrack[--runtrackpos] = 1;
            if (pos >= end || (char.ToLower(Text[pos++], CultureInfo.CurrentCulture) != '<' || false)) goto L2;
            // The lazy [^>]*? first tries zero characters. It only records a retry entry holding
            // the remaining budget (end - pos - 1) and the current position, so each later failure
            // can take exactly one more character.
            safebump = end - pos;
            if (safebump > 0) {
                runtrack[--runtrackpos] = safebump - 1;
                runtrack[--runtrackpos] = pos;
                runtrack[--runtrackpos] = 2;
            }
        L0:
            if (pos >= end || (char.ToLower(Text[pos++], CultureInfo.CurrentCulture) != '>' || false)) goto L2;
            // Pops the group-0 start and records the whole tag from '<' through '>' as the match.
            sys__temp = runstack[runstackpos++];
            ENGINEINSTANCE.Capture(0, sys__temp, pos);
            runtrack[--runtrackpos] = sys__temp;
            runtrack[--runtrackpos] = 3;
        L1:
            runtextpos = pos;
            return;
        L2:
            while (true) {
                // EnsureStorage may swap in larger arrays, so the local positions are written back
                // first and the arrays and positions are reloaded after.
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
                // Grows the lazy run by one non-'>' character and re-queues itself while budget
                // remains. For "<ab>", '>' fails at 'a', this consumes 'a', '>' fails at 'b', this
                // consumes 'b', then '>' matches.
                case 2 :
                    pos = runtrack[runtrackpos++];
                    {
                        int i;

                        i = runtrack[runtrackpos++];
                        if (!CharInClass(char.ToLower(Text[pos++], CultureInfo.CurrentCulture),"\u0001\u0002\0>?")) continue;
                        if (i <= 0) goto L0;
                        runtrack[--runtrackpos] = i - 1;
                        runtrack[--runtrackpos] = pos;
                        runtrack[--runtrackpos] = 2;
                    }
                    goto L0;
                case 3 :
                    runstack[--runstackpos] = runtrack[runtrackpos++];
                    Uncapture();
                    continue;
                }
                // Opcode 0 reached means no match from this start: pos is restored and Go returns
                // without a capture.
                pos = runtrack[runtrackpos++];
                goto L1;
            }
        }

        /// <summary>
        /// Scans from runtextpos for a '&lt;'. On a hit it leaves runtextpos on it for Go.
        /// Otherwise it moves runtextpos to the end and reports that no match remains.
        /// </summary>
        protected override bool FindFirstChar() {
            int pos = runtextpos;
            string Text = runtext;
            int max = runtextend - pos;
            if (max > 0) {
                while (true) {
                    if (char.ToLower(Text[pos++], CultureInfo.CurrentCulture) == '<') {
                        pos--;
                        runtextpos = pos;
                        return true;
                    }
                    if ((--max) <= 0) break;
                }
            }
            runtextpos = runtextend;
            return false;
        }

        protected override void InitTrackCount() {
            runtrackcount = 4;
        }
    }

    internal class AnnouncementFeedStripHtmlFactory75: RegexRunnerFactory {
        protected override RegexRunner CreateInstance() {
            return new AnnouncementFeedStripHtmlRunner75();
        }
    }

    public class AnnouncementFeedStripHtml: Regex {

        public AnnouncementFeedStripHtml() {
            pattern = "<[^>]*?>";
            roptions = RegexOptions.IgnoreCase;
            factory = new AnnouncementFeedStripHtmlFactory75();
            // Only group 0 exists, since the pattern has no parentheses.
            capsize = 1;
            InitializeReferences();
        }
    }
}
