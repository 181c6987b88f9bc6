/*
 * Runs the host-name pattern for the Regex runtime. FindFirstChar skips to the first name-class
 * character, then Go matches a greedy run of name characters, one or more '.'-plus-run groups, and
 * the end anchor. Group 1 is captured once per repetition, so for 'a.b.c' it ends as '.c' while
 * group 0 covers the whole text. Each repetition's start is kept on the stack so that an empty
 * repetition stops the loop. When the arrays run low, control passes through the backtrack loop,
 * whose EnsureStorage call can grow them.
 */
using System;
using System.Text.RegularExpressions;
namespace CommunityServer.RegexLibrary
{
    internal class MatchNotTldRunner11:RegexRunner
    {
        protected override void Go()
        {
            MatchNotTldRunner11 runner = this;
            int pos;
            string text = runtext;
            int trackPos;
            int[] track;
            int stackPos;
            int[] stack;
            int iter2Length;
            int runtextCount;
            int textEnd = runner.runtextend;
            pos = runtextpos;
            track = runtrack;
            trackPos = runtrackpos;
            stack = runstack;
            stackPos = runstackpos;
            // Bottom record, match start on the stack, and code 1 to pop it on backtrack.
            track[--trackPos]=pos;
            track[--trackPos]=0;
            stack[--stackPos]=pos;
            track[--trackPos]=1;
            // First run: one mandatory character from the name class, then the greedy rest.
            if(1>textEnd-pos)
            {
                goto L7;
            }
            pos++;
            iter2Length=1;
            do
            {
                if (!RegexRunner.CharInClass(Char.ToLower(text[pos-iter2Length--],System.Globalization.CultureInfo.CurrentCulture),"\0\n\0-.0:A[_`a{"))
                {
                    goto L7;
                }
            }
            while (iter2Length>0);
            iter2Length=(runtextCount=textEnd-pos)+1;
            string scanText;
            int scanIndex;
            do
            {
                if (--iter2Length <= 0)
                {
                    goto L0;
                }
                scanText = text;
                scanIndex = pos;
                pos = scanIndex + 1;
            }
            while (RegexRunner.CharInClass(Char.ToLower(scanText[scanIndex],System.Globalization.CultureInfo.CurrentCulture),"\0\n\0-.0:A[_`a{"));
            pos--;
            // Code 2 lets backtracking return one character at a time from the first run, resuming
            // at L1.
            L0:
            if(runtextCount>iter2Length)
            {
                track[--trackPos]=runtextCount-iter2Length-1;
                track[--trackPos]=pos-1;
                track[--trackPos]=2;
            }
            // Start position of the first repetition of the group.
            L1:
            stack[--stackPos]=pos;
            track[--trackPos]=1;
            // Each repetition saves group 1's start, then requires a '.' and at least one more
            // character.
            L2:
            stack[--stackPos]=pos;
            track[--trackPos]=1;
            if(pos>=textEnd||(Char.ToLower(text[pos++],System.Globalization.CultureInfo.CurrentCulture) !=46||1>textEnd-pos))
            {
                goto L7;
            }
            pos++;
            iter2Length=1;
            do
            {
                if (!RegexRunner.CharInClass(Char.ToLower(text[pos-iter2Length--],System.Globalization.CultureInfo.CurrentCulture),"\0\n\0-.0:A[_`a{"))
                {
                    goto L7;
                }
            }
            while (iter2Length>0);
            iter2Length=(runtextCount=textEnd-pos)+1;
            string tailText;
            int tailIndex;
            do
            {
                if (--iter2Length <= 0)
                {
                    goto L3;
                }
                tailText = text;
                tailIndex = pos;
                pos = tailIndex + 1;
            }
            while (RegexRunner.CharInClass(Char.ToLower(tailText[tailIndex],System.Globalization.CultureInfo.CurrentCulture),"\0\n\0-.0:A[_`a{"));
            pos--;
            L3:

            if(runtextCount>iter2Length)
            {
                track[--trackPos]=runtextCount-iter2Length-1;
                track[--trackPos]=pos-1;
                track[--trackPos]=3;
            }
            // Record group 1 for this repetition and push code 4 to undo it, then pop the position
            // where this repetition began.
            L4:
            iter2Length=stack[stackPos++];
            runner.Capture(1,iter2Length,pos);
            track[--trackPos]=iter2Length;
            track[--trackPos]=4;
            int loopStart = stack[stackPos++];
            iter2Length=loopStart;
            track[--trackPos]=iter2Length;
            // The repetition consumed text, so pos becomes the next repetition's start, and code 5
            // will end the loop here and try '$' if a later repetition fails. With room left in
            // both arrays, it tries another repetition directly; otherwise code 6 routes through
            // the backtrack loop, which can grow the arrays, and then back to L2.
            if(loopStart!=pos)
            {
                track[--trackPos]=pos;
                stack[--stackPos]=pos;
                track[--trackPos]=5;
                if(trackPos>36&&stackPos>27)
                {
                    goto L2;
                }
                track[--trackPos]=6;
                goto L7;
            }
            // An empty repetition ends the loop; code 7 would put its start back on the stack.
            track[--trackPos]=7;
            // '$' without Multiline: pos must be at the end or at a final '\n'. For 'a.b\n'
            // (length 4), pos 3 passes because text[3] is '\n', while pos 2 fails.
            L5:
            if(pos<textEnd-1||(pos<textEnd&&text[pos]!='\n'))
            {
                goto L7;
            }
            // Pop the match start and record group 0.
            iter2Length=stack[stackPos++];
            runner.Capture(0,iter2Length,pos);
            track[--trackPos]=iter2Length;
            track[--trackPos]=4;
            L6:		
            runtextpos=pos;
            return;

   	    L7:
            while (true)
            {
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

                    // Codes 2 and 3: give back one character of a greedy run and retry from L1 or
                    // L4.
                    case 2:
                        pos=track[trackPos++];
                        iter2Length=track[trackPos++];
                        if(iter2Length>0)
                        {
                            track[--trackPos]=iter2Length-1;
                            track[--trackPos]=pos-1;
                            track[--trackPos]=2;
                        }
                        goto L1;
                    case 3:
                        pos=track[trackPos++];
                        iter2Length=track[trackPos++];
                        if(iter2Length>0)
                        {
                            track[--trackPos]=iter2Length-1;
                            track[--trackPos]=pos-1;
                            track[--trackPos]=3;
                        }
                        goto L4;
                    case 4:
                        stack[--stackPos]=track[trackPos++];
                        runner.Uncapture();
                        continue;

                    // Code 5: a further repetition failed, so restore pos, drop that repetition's
                    // start, and try '$' at L5.
                    case 5:
                        pos=track[trackPos++];
                        stackPos++;
                        track[--trackPos]=7;
                        goto L5;
                    // Code 6: reached after EnsureStorage has run; retry the repetition.
                    case 6:
                        goto L2;
                    // Code 7: return the loop start to the stack.
                    case 7:
                        stack[--stackPos]=track[trackPos++];
                        continue;

                }
                // Code 0: return without a capture.
                pos=track[trackPos++];
                goto L6;				
            }

        }
        /// <summary>
        /// Advances runtextpos to the first character from the name class; returns false when none
        /// remains.
        /// </summary>
        protected override bool FindFirstChar()
        {
            int position = runtextpos;
            string text = runtext;
            int remaining = runtextend-position;
            if(remaining>0)
            {
                while(!RegexRunner.CharInClass(Char.ToLower(text[position++],System.Globalization.CultureInfo.CurrentCulture),"\0\n\0-.0:A[_`a{"))
                {
                    if (--remaining <= 0)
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
            runtrackcount=9;
        }
    }
}
