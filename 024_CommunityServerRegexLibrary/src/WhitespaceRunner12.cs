/*
 * Runs a single-character class pattern for the Regex runtime. FindFirstChar finds the next
 * character in the class, and Go confirms it and records a one-character group 0. Neither method
 * lowercases characters, because this regex has no IgnoreCase. The only backtrack records are the
 * bottom record, the popped match start and the capture undo.
 */
using System.Text.RegularExpressions;
namespace CommunityServer.RegexLibrary
{
    internal class WhitespaceRunner12:RegexRunner
    {
        protected override void Go()
        {
            WhitespaceRunner12 runner = this;
            int pos;
            string text = runtext;
            int trackPos;
            int[] track;
            int stackPos;
            int[] stack;
            int iter7Position;
            int runtextCount = runner.runtextend;
            pos = runtextpos;
            track = runtrack;
            trackPos = runtrackpos;
            stack = runstack;
            stackPos = runstackpos;
            track[--trackPos]=pos;
            track[--trackPos]=0;
            stack[--stackPos]=pos;
            track[--trackPos]=1;
            // Match one character from the class; pos moves past it. On failure, control falls
            // into the backtrack loop, which returns with no capture.
            if(pos>=runtextCount||!RegexRunner.CharInClass(text[pos++],"\u0001\u0006\n#$&';<\u0000\u0002\u0004\u0005\u0003\u0001\u0006\t\u0013\u0000"))
            {
                goto L1;
            }
            // Group 0 spans exactly that character.
            iter7Position=stack[stackPos++];
            runner.Capture(0,iter7Position,pos);
            track[--trackPos]=iter7Position;
            track[--trackPos]=2;
            L0:		
            runtextpos=pos;
            return;

   	    L1:
            while (true)
            {
                // EnsureStorage may reallocate the arrays, so positions are written back first and
                // the locals reloaded after.
                runtrackpos=trackPos;
                runstackpos=stackPos;
                runner.EnsureStorage();
                trackPos=runtrackpos;
                stackPos=runstackpos;
                track=runtrack;
                stack=runstack;
                switch (track[trackPos++])
                {
                    case 0:
                        break;
                    case 1:
                        stackPos++;
                        continue;

                    case 2:
                        stack[--stackPos]=track[trackPos++];
                        runner.Uncapture();
                        continue;

                }
                pos=track[trackPos++];
                goto L0;				
            }

        }
        /// <summary>
        /// Does the real search with the same class string as Go, so Go only repeats the test at
        /// the position found; returns false when no character qualifies.
        /// </summary>
        protected override bool FindFirstChar()
        {
            int position = runtextpos;
            string text = runtext;
            int remaining = runtextend-position;
            if(remaining>0)
            {
                while(!RegexRunner.CharInClass(text[position++],"\u0001\u0006\n#$&';<\u0000\u0002\u0004\u0005\u0003\u0001\u0006\t\u0013\u0000"))
                {
                    if(--remaining<=0)
                    {
                        this.runtextpos=position;
                        return false;
                    }
                }
                position--;

                this.runtextpos=position;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Sizes the backtracking arrays for this pattern.
        /// </summary>
        protected override void InitTrackCount()
        {
            runtrackcount=3;
        }
    }
}
