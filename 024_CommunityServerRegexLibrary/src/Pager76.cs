/*
 * Finds a case-insensitive "PageIndex=" followed by a decimal number and captures the number in
 * group 1. The number may be digits with an optional '.' and more digits, or a '.' followed by
 * digits. FindFirstChar skips through the text by the position of the literal's last character and
 * verifies the literal backwards. Go then matches the literal and the first alternative of the
 * number. Only if that alternative fails on its required first digit does backtracking through
 * opcode 2 jump to the '.'-first alternative. Opcodes 3 to 6 hand back greedy characters one at a
 * time, and opcode 7 undoes captures.
 */
namespace CommunityServer.RegexLibrary {
using System;
using System.Globalization;
using System.Text.RegularExpressions;

using System.Reflection.Emit;

    internal class PagerRunner76: RegexRunner {
        protected override void Go() {
            PagerRunner76 ENGINEINSTANCE = this;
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
            // Needs ten characters left and compares each one, lowercased, against "pageindex=".
            // Running short ends the match here before any character is read.
            if (10 > end - pos || (char.ToLower(Text[pos], CultureInfo.CurrentCulture) != 'p' || (char.ToLower(Text[pos + 1], CultureInfo.CurrentCulture) != 'a' || (char.ToLower(Text[pos + 2], CultureInfo.CurrentCulture) != 'g' || (char.ToLower(Text[pos + 3], CultureInfo.CurrentCulture) != 'e' || (char.ToLower(Text[pos + 4], CultureInfo.CurrentCulture) != 'i' || (char.ToLower(Text[pos + 5], CultureInfo.CurrentCulture) != 'n' || (char.ToLower(Text[pos + 6], CultureInfo.CurrentCulture) != 'd' || (char.ToLower(Text[pos + 7], CultureInfo.CurrentCulture) != 'e' || (char.ToLower(Text[pos + 8], CultureInfo.CurrentCulture) != 'x' || (char.ToLower(Text[pos + 9], CultureInfo.CurrentCulture) != '=' || false))))))))))) goto L10;
            pos += 10;
            // Pushes the start of group 1 just after '=', so the captured number excludes the
            // literal.
            runstack[--runstackpos] = pos;
            runtrack[--runtrackpos] = 1;
            // Saves the position after '=' under opcode 2, so that a failure in the first
            // alternative restarts at the '.'-first branch.
            runtrack[--runtrackpos] = pos;
            runtrack[--runtrackpos] = 2;
            // The first alternative's \d+ needs one digit. For "PageIndex=.5" this fails and
            // backtracking moves on to the other branch.
            if (1 > end - pos) goto L10;
            pos++;
            i = 1;
            do {
                if (!CharInClass(char.ToLower(Text[pos - i--], CultureInfo.CurrentCulture),"\0\0\u0001\t")) goto L10;
            } while (i > 0);
            // Greedily takes the rest of the digit run, with no cap besides the end of the text.
            i = safebump = end - pos;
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
                runtrack[--runtrackpos] = 3;
            }
        L1:
            i = safebump = end - pos;
            if (safebump >= 1) {
                i = 1;
            }
            safebump = i;
            i++;
        L2:
            if ((--i) <= 0) goto L2_loop_exit;
            if (char.ToLower(Text[pos++], CultureInfo.CurrentCulture) != '.') {
                pos--;
                goto L2_loop_exit;
            }
            goto L2;
        L2_loop_exit:
            if (safebump > i) {
                runtrack[--runtrackpos] = safebump - i - 1;
                runtrack[--runtrackpos] = pos - 1;
                runtrack[--runtrackpos] = 4;
            }
        L3:
            i = safebump = end - pos;
            i++;
        L4:
            if ((--i) <= 0) goto L4_loop_exit;
            if (!CharInClass(char.ToLower(Text[pos++], CultureInfo.CurrentCulture),"\0\0\u0001\t")) {
                pos--;
                goto L4_loop_exit;
            }
            goto L4;
        L4_loop_exit:
            if (safebump > i) {
                runtrack[--runtrackpos] = safebump - i - 1;
                runtrack[--runtrackpos] = pos - 1;
                runtrack[--runtrackpos] = 5;
            }
        L5:
            goto L8;
        L6:
            if (pos >= end || (char.ToLower(Text[pos++], CultureInfo.CurrentCulture) != '.' || 1 > end - pos)) goto L10;
            pos++;
            i = 1;
            do {
                if (!CharInClass(char.ToLower(Text[pos - i--], CultureInfo.CurrentCulture),"\0\0\u0001\t")) goto L10;
            } while (i > 0);
            i = safebump = end - pos;
            i++;
        L7:
            if ((--i) <= 0) goto L7_loop_exit;
            if (!CharInClass(char.ToLower(Text[pos++], CultureInfo.CurrentCulture),"\0\0\u0001\t")) {
                pos--;
                goto L7_loop_exit;
            }
            goto L7;
        L7_loop_exit:
            if (safebump > i) {
                runtrack[--runtrackpos] = safebump - i - 1;
                runtrack[--runtrackpos] = pos - 1;
                runtrack[--runtrackpos] = 6;
            }
        L8:
            i = runstack[runstackpos++];
            ENGINEINSTANCE.Capture(1, i, pos);
            runtrack[--runtrackpos] = i;
            runtrack[--runtrackpos] = 7;
            i = runstack[runstackpos++];
            ENGINEINSTANCE.Capture(0, i, pos);
            runtrack[--runtrackpos] = i;
            runtrack[--runtrackpos] = 7;
        L9:
            runtextpos = pos;
            return;
        L10:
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
                    // Starts the '.'-first alternative from the position saved right after '='.
                    pos = runtrack[runtrackpos++];
                    goto L6;
                case 3 :
                    pos = runtrack[runtrackpos++];
                    i = runtrack[runtrackpos++];
                    // Once no extra digits remain, re-queuing stops and matching resumes at the
                    // optional '.' with the shorter run.
                    if (i <= 0) goto L1;
                    runtrack[--runtrackpos] = i - 1;
                    runtrack[--runtrackpos] = pos - 1;
                    runtrack[--runtrackpos] = 3;
                    goto L1;
                case 4 :
                    pos = runtrack[runtrackpos++];
                    i = runtrack[runtrackpos++];
                    if (i <= 0) goto L3;
                    runtrack[--runtrackpos] = i - 1;
                    runtrack[--runtrackpos] = pos - 1;
                    runtrack[--runtrackpos] = 4;
                    goto L3;
                case 5 :
                    pos = runtrack[runtrackpos++];
                    i = runtrack[runtrackpos++];
                    if (i <= 0) goto L5;
                    runtrack[--runtrackpos] = i - 1;
                    runtrack[--runtrackpos] = pos - 1;
                    runtrack[--runtrackpos] = 5;
                    goto L5;
                case 6 :
                    pos = runtrack[runtrackpos++];
                    i = runtrack[runtrackpos++];
                    if (i <= 0) goto L8;
                    runtrack[--runtrackpos] = i - 1;
                    runtrack[--runtrackpos] = pos - 1;
                    runtrack[--runtrackpos] = 6;
                    goto L8;
                case 7 :
                    runstack[--runstackpos] = runtrack[runtrackpos++];
                    Uncapture();
                    continue;
                }
                pos = runtrack[runtrackpos++];
                goto L9;
            }
        }

        protected override bool FindFirstChar() {
            // Looks at the character where the literal's last character, '=', would fall if the
            // literal began at runtextpos.
            int pos = runtextpos + 9;
            string Text = runtext;
            int end = runtextend;
            while (pos < end) {
                int shift;
                switch (char.ToLower(Text[pos], CultureInfo.CurrentCulture)) {
                case '=':
                    // Steps back over the nine characters before '=' to confirm "pageindex". On a
                    // hit, runtextpos is set to the 'p', and Go re-checks the full literal from
                    // there.
                    int start = pos;
                    if (char.ToLower(Text[--start], CultureInfo.CurrentCulture) != 'x' ||
                        char.ToLower(Text[--start], CultureInfo.CurrentCulture) != 'e' ||
                        char.ToLower(Text[--start], CultureInfo.CurrentCulture) != 'd' ||
                        char.ToLower(Text[--start], CultureInfo.CurrentCulture) != 'n' ||
                        char.ToLower(Text[--start], CultureInfo.CurrentCulture) != 'i' ||
                        char.ToLower(Text[--start], CultureInfo.CurrentCulture) != 'e' ||
                        char.ToLower(Text[--start], CultureInfo.CurrentCulture) != 'g' ||
                        char.ToLower(Text[--start], CultureInfo.CurrentCulture) != 'a' ||
                        char.ToLower(Text[--start], CultureInfo.CurrentCulture) != 'p') {
                        shift = 1;
                        break;
                    }
                    runtextpos = start;
                    return true;
                // Each shift moves the checked position so that the last occurrence of this letter
                // in "pageindex" lines up with it. 'a' sits at index 1, 9 - 1 = 8. 'e' last sits
                // at index 7, so its shift is 2.
                case 'a':
                    shift = 8;
                    break;
                case 'd':
                    shift = 3;
                    break;
                case 'e':
                    shift = 2;
                    break;
                case 'g':
                    shift = 7;
                    break;
                case 'i':
                    shift = 5;
                    break;
                case 'n':
                    shift = 4;
                    break;
                case 'p':
                    shift = 9;
                    break;
                case 'x':
                    shift = 1;
                    break;
                // A character that appears nowhere in the literal cannot be inside a match, so the
                // search jumps a whole literal length, 10.
                default:
                    shift = 10;
                    break;
                }
                pos += shift;
            }
            // No literal was found, so runtextpos moves to the end and the search reports that no
            // match remains.
            runtextpos = runtextend;
            return false;
        }

        protected override void InitTrackCount() {
            runtrackcount = 11;
        }
    }

    internal class PagerFactory76: RegexRunnerFactory {
        protected override RegexRunner CreateInstance() {
            return new PagerRunner76();
        }
    }

    public class Pager: Regex {

        public Pager() {
            // RegexOptions.IgnoreCase makes "pageindex=" and "PAGEINDEX=" match as well. The
            // searches above get this by lowercasing each character.
            pattern = "PageIndex=(\\d+\\.?\\d*|\\.\\d+)";
            roptions = RegexOptions.IgnoreCase | RegexOptions.Singleline;
            factory = new PagerFactory76();
            capsize = 2;
            InitializeReferences();
        }
    }
}
