/*
 * Pulls a dotted version number such as "6.0.2600" out of text where it sits between a
 * backslash-'v' prefix and a trailing backslash. The match itself includes neither. It uses
 * IgnoreCase, so 'V' is also accepted before the number. FindFirstChar jumps to the next digit. Go
 * first checks the lookbehind, then one digit, '.', one digit, '.', and one to five digits, and
 * then the lookahead. Each lookaround saves the trail depth and capture count on runstack and
 * restores the position afterwards. Backtracking through opcode 5 gives back trailing digits one
 * at a time until the lookahead finds its backslash.
 */
namespace CommunityServer.RegexLibrary {
using System;
using System.Globalization;
using System.Text.RegularExpressions;

using System.Reflection.Emit;

    internal class IisConfigRunner78: RegexRunner {
        protected override void Go() {
            IisConfigRunner78 ENGINEINSTANCE = this;
            string Text = runtext;
            int[] runtrack;
            int runtrackpos;
            int[] runstack;
            int runstackpos;
            int pos;
            int beg;
            int end;
            int i;
            int safebump;
            int sys__temp;

            beg = runtextbeg;
            end = runtextend;
            pos = runtextpos;
            runtrack = this.runtrack;
            runtrackpos = this.runtrackpos;
            runstack = this.runstack;
            runstackpos = this.runstackpos;

            runtrack[--runtrackpos] = pos;
            runtrack[--runtrackpos] = 0;
            runstack[--runstackpos] = pos;
            runtrack[--runtrackpos] = 1;
            // Saves the trail depth (measured from the array end) and the capture count, so that
            // once the lookbehind succeeds its trail entries can be cut away and any captures made
            // inside it rolled back.
            runstack[--runstackpos] = runtrack.Length - runtrackpos;
            runstack[--runstackpos] = Crawlpos();
            runtrack[--runtrackpos] = 2;
            runstack[--runstackpos] = pos;
            runtrack[--runtrackpos] = 1;
            // Reads the two characters just before pos, backwards, and needs at least two
            // characters between beg and pos. At the very start of the text the lookbehind always
            // fails.
            if (2 > pos - beg || (char.ToLower(Text[pos - 1], CultureInfo.CurrentCulture) != 'v' || char.ToLower(Text[pos - 2], CultureInfo.CurrentCulture) != '\\')) goto L3;
            pos -= 2;
            // Restores pos to where the lookbehind began, so the prefix is not part of the match.
            runtrack[--runtrackpos] = pos = runstack[runstackpos++];
            runtrack[--runtrackpos] = 3;
            sys__temp = runstack[runstackpos++];
            // Drops the trail entries left inside the lookbehind, leaving an opcode 4 entry that
            // undoes its captures if the match later fails.
            runtrackpos = runtrack.Length - runstack[runstackpos++];
            runtrack[--runtrackpos] = sys__temp;
            runtrack[--runtrackpos] = 4;
            // Matches digit, '.', digit, '.' in order, and also needs one character left for the
            // first digit of the final run.
            if (pos >= end || (!CharInClass(char.ToLower(Text[pos++], CultureInfo.CurrentCulture),"\0\0\u0001\t") || pos >= end) || (char.ToLower(Text[pos++], CultureInfo.CurrentCulture) != '.' || pos >= end) || (!CharInClass(char.ToLower(Text[pos++], CultureInfo.CurrentCulture),"\0\0\u0001\t") || pos >= end) || (char.ToLower(Text[pos++], CultureInfo.CurrentCulture) != '.' || 1 > end - pos)) goto L3;
            pos++;
            i = 1;
            do {
                if (!CharInClass(char.ToLower(Text[pos - i--], CultureInfo.CurrentCulture),"\0\0\u0001\t")) goto L3;
            } while (i > 0);
            // The final run takes four more digits at most, fewer if the text ends sooner. With
            // "2600\" remaining, i becomes 4, the loop consumes "600", and it stops at the
            // backslash.
            i = safebump = end - pos;
            if (safebump >= 4) {
                i = 4;
            }
            safebump = i;
            i++;
        L0:
            if ((--i) <= 0) goto L0_loop_exit;
            if (!CharInClass(char.ToLower(Text[pos++], CultureInfo.CurrentCulture),"\0\0\u0001\t")) {
                pos--;
                goto L0_loop_exit;
            }
            goto L0;
        L0_loop_exit:
            if (safebump > i) {
                runtrack[--runtrackpos] = safebump - i - 1;
                runtrack[--runtrackpos] = pos - 1;
                runtrack[--runtrackpos] = 5;
            }
        L1:
            runstack[--runstackpos] = runtrack.Length - runtrackpos;
            runstack[--runstackpos] = Crawlpos();
            runtrack[--runtrackpos] = 2;
            runstack[--runstackpos] = pos;
            runtrack[--runtrackpos] = 1;
            if (pos >= end || char.ToLower(Text[pos++], CultureInfo.CurrentCulture) != '\\') goto L3;
            // Resets pos to before the backslash: the lookahead only checks that it is there and
            // does not consume it.
            runtrack[--runtrackpos] = pos = runstack[runstackpos++];
            runtrack[--runtrackpos] = 6;
            i = runstack[runstackpos++];
            runtrackpos = runtrack.Length - runstack[runstackpos++];
            runtrack[--runtrackpos] = i;
            runtrack[--runtrackpos] = 4;
            i = runstack[runstackpos++];
            ENGINEINSTANCE.Capture(0, i, pos);
            runtrack[--runtrackpos] = i;
            runtrack[--runtrackpos] = 7;
        L2:
            runtextpos = pos;
            return;
        L3:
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
                    runstackpos += 2;
                    continue;
                case 3 :
                    runstack[--runstackpos] = runtrack[runtrackpos++];
                    continue;
                case 4 :
                    i = runtrack[runtrackpos++];
                    // Undoes captures until the count falls back to the value saved when the
                    // lookaround began.
                    while (i != Crawlpos()) {
                        Uncapture();
                    }
                    continue;
                // Gives back one digit of the final run and retries the lookahead from the shorter
                // position, re-queuing itself while more optional digits remain.
                case 5 :
                    pos = runtrack[runtrackpos++];
                    i = runtrack[runtrackpos++];
                    if (i <= 0) goto L1;
                    runtrack[--runtrackpos] = i - 1;
                    runtrack[--runtrackpos] = pos - 1;
                    runtrack[--runtrackpos] = 5;
                    goto L1;
                case 6 :
                    runstack[--runstackpos] = runtrack[runtrackpos++];
                    continue;
                case 7 :
                    runstack[--runstackpos] = runtrack[runtrackpos++];
                    Uncapture();
                    continue;
                }
                pos = runtrack[runtrackpos++];
                goto L2;
            }
        }

        protected override bool FindFirstChar() {
            int pos = runtextpos;
            string Text = runtext;
            int max = runtextend - pos;
            if (max > 0) {
                while (true) {
                    // Any digit is a candidate start. The backslash-'v' prefix is only checked
                    // once Go runs.
                    if (CharInClass(char.ToLower(Text[pos++], CultureInfo.CurrentCulture),"\0\0\u0001\t")) {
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
            runtrackcount = 12;
        }
    }

    internal class IisConfigFactory78: RegexRunnerFactory {
        protected override RegexRunner CreateInstance() {
            return new IisConfigRunner78();
        }
    }

    public class IisConfig: Regex {

        public IisConfig() {
            pattern = "(?<=\\\\v)\\d{1}\\.\\d{1}\\.\\d{1,5}(?=\\\\)";
            roptions = RegexOptions.IgnoreCase | RegexOptions.Singleline;
            factory = new IisConfigFactory78();
            capsize = 1;
            InitializeReferences();
        }
    }
}
