/*
 * Matches HTML-style comments, from "<!--" to the nearest following "-->" with any characters
 * between, using a hand-built regex runner. RemoveComments is a Regex whose factory creates a
 * RemoveCommentsRunner59. The base class calls FindFirstChar to jump to a candidate "<!--", then
 * Go to try a match there. Go keeps its backtracking state in the runtrack and runstack arrays
 * inherited from RegexRunner, and tags each frame with a code that the switch acts on when an
 * attempt fails.
 */
namespace CommunityServer.RegexLibrary
{
    using System.Text.RegularExpressions;

    internal class RemoveCommentsRunner59 : RegexRunner
    {
        protected override void Go()
        {
            string runtext = base.runtext;
            int runtextend = base.runtextend;
            int runtextpos = base.runtextpos;
            int[] runtrack = base.runtrack;
            int runtrackpos = base.runtrackpos;
            int[] runstack = base.runstack;
            int runstackpos = base.runstackpos;

            // Seeds the backtrack stack with two frames. A code-0 frame holds the start position,
            // which the default case uses to report failure. A code-1 frame, popped first, drops
            // the start position pushed onto runstack for the capture.
            runtrack[--runtrackpos] = runtextpos;
            runtrack[--runtrackpos] = 0;
            runstack[--runstackpos] = runtextpos;
            runtrack[--runtrackpos] = 1;

            bool matchTail = false;
            if ((runtextend - runtextpos) >= 4
                && runtext[runtextpos] == '<'
                && runtext[runtextpos + 1] == '!'
                && runtext[runtextpos + 2] == '-'
                && runtext[runtextpos + 3] == '-')
            {
                runtextpos += 4;
                int remaining = runtextend - runtextpos;
                if (remaining > 0)
                {
                    // The lazy dot starts with zero characters. The frame records how many more it
                    // may take, so later expansions never read past runtextend. No frame is pushed
                    // when nothing follows "<!--".
                    runtrack[--runtrackpos] = remaining - 1;
                    runtrack[--runtrackpos] = runtextpos;
                    runtrack[--runtrackpos] = 2;
                }
                matchTail = true;
            }

            while (true)
            {
                // The first closing "-->" wins. Success records group 0 from the saved start and
                // leaves a code-3 frame so the capture can be undone.
                if (matchTail
                    && (runtextend - runtextpos) >= 3
                    && runtext[runtextpos] == '-'
                    && runtext[runtextpos + 1] == '-'
                    && runtext[runtextpos + 2] == '>')
                {
                    runtextpos += 3;
                    int start = runstack[runstackpos++];
                    base.Capture(0, start, runtextpos);
                    runtrack[--runtrackpos] = start;
                    runtrack[--runtrackpos] = 3;
                    base.runtextpos = runtextpos;
                    return;
                }
                matchTail = false;

                // EnsureStorage may replace the arrays, so the locals are written back before the
                // call and reread after it.
                base.runtrackpos = runtrackpos;
                base.runstackpos = runstackpos;
                base.EnsureStorage();
                runtrackpos = base.runtrackpos;
                runstackpos = base.runstackpos;
                runtrack = base.runtrack;
                runstack = base.runstack;
                switch (runtrack[runtrackpos++])
                {
                    case 1:
                        runstackpos++;
                        break;

                    // Widens the lazy dot by one character that passes the class test. Example:
                    // matching "a<!--x-->" from 1, the first tail test at 5 sees "x--". This case
                    // consumes 'x', and the test at 6 finds "-->", capturing 1 to 9.
                    case 2:
                        runtextpos = runtrack[runtrackpos++];
                        int count = runtrack[runtrackpos++];
                        if (RegexRunner.CharInClass(runtext[runtextpos++], "\0\u0001\0\0"))
                        {
                            if (count > 0)
                            {
                                runtrack[--runtrackpos] = count - 1;
                                runtrack[--runtrackpos] = runtextpos;
                                runtrack[--runtrackpos] = 2;
                            }
                            matchTail = true;
                        }
                        break;

                    case 3:
                        runstack[--runstackpos] = runtrack[runtrackpos++];
                        base.Uncapture();
                        break;

                    // Reached through the code-0 frame once every other frame is spent. It
                    // restores the start position and returns with no capture, meaning no match
                    // here.
                    default:
                        base.runtextpos = runtrack[runtrackpos++];
                        return;
                }
            }
        }

        /// <summary>
        /// Tests the character at offset 3, the last one of "&lt;!--". A mismatch shifts by that
        /// character's distance from the end of "&lt;!--": 2 for '!', 3 for '&lt;', 4 otherwise.
        /// </summary>
        protected override bool FindFirstChar()
        {
            string runtext = base.runtext;
            int num = base.runtextend;
            int runtextpos = base.runtextpos + 3;
            while (runtextpos < num)
            {
                char ch = runtext[runtextpos];
                if (ch != '-')
                {
                    if (ch == '!')
                    {
                        runtextpos += 2;
                    }
                    else if (ch == '<')
                    {
                        runtextpos += 3;
                    }
                    else
                    {
                        runtextpos += 4;
                    }
                    continue;
                }

                // A '-' is checked backwards against '-', '!', '<', leaving start on the '<'.
                // Example: in "a<!--x", position 3 fails because index 2 is '!', so the scan moves
                // to 4 and returns start 1.
                int start = runtextpos;
                if (runtext[--start] != '-'
                    || runtext[--start] != '!'
                    || runtext[--start] != '<')
                {
                    runtextpos += 1;
                    continue;
                }
                base.runtextpos = start;
                return true;
            }
            // No candidate remains, so the position is set to the end and false is returned.
            base.runtextpos = base.runtextend;
            return false;
        }

        protected override void InitTrackCount()
        {
            // Gives the base class the track count it uses when sizing backtrack storage.
            base.runtrackcount = 4;
        }
    }

    internal class RemoveCommentsFactory59 : RegexRunnerFactory
    {
        protected override RegexRunner CreateInstance()
        {
            return new RemoveCommentsRunner59();
        }
    }

    public class RemoveComments : Regex
    {
        public RemoveComments()
        {
            // Singleline lets the dot cross newlines, so comments spanning lines match. A capsize
            // of 1 means only group 0 exists. InitializeReferences runs after these fields are
            // set.
            this.pattern = "<\\!\\-\\-.*?\\-\\->";
            this.roptions = RegexOptions.Singleline;
            this.factory = new RemoveCommentsFactory59();
            this.capsize = 1;
            this.InitializeReferences();
        }
    }
}
