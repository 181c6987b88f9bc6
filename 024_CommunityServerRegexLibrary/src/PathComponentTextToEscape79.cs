/*
 * Finds the next run of characters to escape in a path component. A run is either a stretch of
 * characters outside ASCII letters, digits, '-' and space, or else a single '.' or space
 * character. Group 0 and group 1 both hold that run. FindFirstChar accepts every position, so Go
 * is tried at each start in turn. Go tries the character run first. If its first character fails,
 * opcode 2 falls back to the single-character alternatives. Opcode 3 gives back characters of a
 * greedy run, and opcode 4 undoes captures.
 */
namespace CommunityServer.RegexLibrary {
using System.Text.RegularExpressions;

using System.Reflection.Emit;

    internal class PathComponentTextToEscapeRunner79: RegexRunner {
        protected override void Go() {
            PathComponentTextToEscapeRunner79 ENGINEINSTANCE = this;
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
            // Two starts are stacked, group 1 on top, so that both groups can be closed at the
            // same end position.
            runstack[--runstackpos] = pos;
            runtrack[--runtrackpos] = 1;
            runstack[--runstackpos] = pos;
            runtrack[--runtrackpos] = 1;
            // Saves the start under opcode 2, so that if the run cannot begin here, matching moves
            // to the single-character branch.
            runtrack[--runtrackpos] = pos;
            runtrack[--runtrackpos] = 2;
            // The run needs one qualifying character. A letter, digit, '-' or space fails here and
            // triggers the fallback.
            if (1 > end - pos) goto L5;
            pos++;
            i = 1;
            do {
                if (!CharInClass(Text[pos - i--],"\u0001\n\0 !-.0:A[a{")) goto L5;
            } while (i > 0);
            // The run then extends greedily over every following character that qualifies, up to
            // the end of the text.
            i = safebump = end - pos;
            i++;
        L0:
            if ((--i) <= 0) goto L0_loop_exit;
            if (!CharInClass(Text[pos++],"\u0001\n\0 !-.0:A[a{")) {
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
            goto L3;
        L2:
            if (pos >= end || !CharInClass(Text[pos++],"\0\u0004\0 !./")) goto L5;
        L3:
            i = runstack[runstackpos++];
            ENGINEINSTANCE.Capture(1, i, pos);
            runtrack[--runtrackpos] = i;
            runtrack[--runtrackpos] = 4;
            i = runstack[runstackpos++];
            ENGINEINSTANCE.Capture(0, i, pos);
            runtrack[--runtrackpos] = i;
            runtrack[--runtrackpos] = 4;
        L4:
            runtextpos = pos;
            return;
        L5:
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
                    pos = runtrack[runtrackpos++];
                    goto L2;
                case 3 :
                    pos = runtrack[runtrackpos++];
                    i = runtrack[runtrackpos++];
                    // Since nothing in the pattern follows the group, shortening the run always
                    // reaches the captures straight away. The entry is re-queued only while extra
                    // characters remain.
                    if (i <= 0) goto L1;
                    runtrack[--runtrackpos] = i - 1;
                    runtrack[--runtrackpos] = pos - 1;
                    runtrack[--runtrackpos] = 3;
                    goto L1;
                case 4 :
                    runstack[--runstackpos] = runtrack[runtrackpos++];
                    Uncapture();
                    continue;
                }
                pos = runtrack[runtrackpos++];
                goto L4;
            }
        }

        /// <summary>
        /// No quick filter is used, so every start position goes to Go. A start with no match falls
        /// through to opcode 0, and the caller moves on.
        /// </summary>
        protected override bool FindFirstChar() {
            return true;
        }

        protected override void InitTrackCount() {
            runtrackcount = 8;
        }
    }

    internal class PathComponentTextToEscapeFactory79: RegexRunnerFactory {
        protected override RegexRunner CreateInstance() {
            return new PathComponentTextToEscapeRunner79();
        }
    }

    public class PathComponentTextToEscape: Regex {

        public PathComponentTextToEscape() {
            // RegexOptions.Singleline has no effect here, because the pattern has no '.' wildcard.
            pattern = "([^A-Za-z0-9\\- ]+|\\.| )";
            roptions = RegexOptions.Singleline;
            factory = new PathComponentTextToEscapeFactory79();
            capsize = 2;
            InitializeReferences();
        }
    }
}
