/*
 * Runs the tag-or-&nbsp; pattern for the Regex runtime. FindFirstChar first skips to a plausible
 * start, then Go tries a match at runtextpos. Go keeps two int arrays that grow downward: stack
 * holds values such as the match start, and track holds backtrack records, each a code on top of
 * its saved data. On any failure, control jumps to the loop at L5, which pops the newest code and
 * either resumes an earlier choice or undoes a step. Success records group 0 with Capture before
 * returning; otherwise the bottom record restores the start and Go returns with no capture.
 */
using System;
using System.Text.RegularExpressions;
namespace CommunityServer.RegexLibrary
{
    internal class HtmlRunner13:RegexRunner
    {
        protected override void Go()
        {
            HtmlRunner13 runner = this;
            int pos;
            string text = runtext;
            int trackPos;
            int[] track;
            int stackPos;
            int[] stack;
            int iter17Length,iter17Position;
            int parseMatchStringLength;
            int textEnd = runner.runtextend;
            pos = runtextpos;
            track = runtrack;
            trackPos = runtrackpos;
            stack = runstack;
            stackPos = runstackpos;
            // Bottom record (code 0): once every choice is used up, backtracking reaches it and
            // returns from this start position with no capture.
            track[--trackPos]=pos;
            track[--trackPos]=0;
            // The match start goes on the stack for Capture at L3; code 1 pops it again if
            // backtracking passes this point.
            stack[--stackPos]=pos;
            track[--trackPos]=1;
            // Code 2 records the alternation: if the tag branch fails, backtracking restarts at
            // this position with the &nbsp; branch at L2.
            track[--trackPos]=pos;
            track[--trackPos]=2;
            // Tag branch: needs a '<' and at least one character after it, because [^>]+ needs
            // one.
            if(pos>=textEnd||(Char.ToLower(text[pos++],System.Globalization.CultureInfo.CurrentCulture) !=60||1>textEnd-pos))
            {
                goto L5;
            }
            pos++;
            iter17Length=1;
            do
            {
                // The first [^>] character is mandatory; with iter17Length at 1, this loop checks
                // only text[pos-1].
                if(Char.ToLower(text[pos-iter17Length--],System.Globalization.CultureInfo.CurrentCulture)==62)
                {
                    goto L5;
                }
            }
            while (iter17Length>0);
            // Greedy rest of [^>]+: with N characters left, iter17Length starts at N+1. Taking k
            // characters before a '>' leaves it at N-k, and pos-- steps back onto the '>'.
            iter17Length=(parseMatchStringLength=textEnd-pos)+1;
            string scanText;
            int scanIndex;
            do
            {
                if (--iter17Length <= 0)
                {
                    goto L0;
                }
                scanText = text;
                scanIndex = pos;
                pos = scanIndex + 1;
            } 
            while (Char.ToLower(scanText[scanIndex],System.Globalization.CultureInfo.CurrentCulture)!='>');
            pos--;
            L0:

            if(parseMatchStringLength>iter17Length)
            {
                track[--trackPos]=parseMatchStringLength-iter17Length-1;
                track[--trackPos]=pos-1;
                track[--trackPos]=3;
            }
            // The closing '>' must follow here; code 3 also re-enters here after giving back a
            // character.
            L1:		
            if(pos>=textEnd||Char.ToLower(text[pos++],System.Globalization.CultureInfo.CurrentCulture)!=62)
            {
                goto L5;
            }
            goto L3;
            // &nbsp; branch: six characters compared after ToLower, so any letter case matches.
            L2:
            if(6>textEnd-pos||Char.ToLower(text[pos],System.Globalization.CultureInfo.CurrentCulture)!=38||Char.ToLower(text[pos+1],System.Globalization.CultureInfo.CurrentCulture)!=110||Char.ToLower(text[pos+2],System.Globalization.CultureInfo.CurrentCulture)!=98||Char.ToLower(text[pos+3],System.Globalization.CultureInfo.CurrentCulture)!=115||Char.ToLower(text[pos+4],System.Globalization.CultureInfo.CurrentCulture)!=112||Char.ToLower(text[pos+5],System.Globalization.CultureInfo.CurrentCulture)!=59)
            {
                goto L5;
            }
            pos+=6;
            // Success: pop the saved start, record group 0 from it to pos, and push code 4 so a
            // backtrack can undo the capture.
            L3:
            iter17Position=stack[stackPos++];
            runner.Capture(0,iter17Position,pos);
            track[--trackPos]=iter17Position;
            track[--trackPos]=4;
            L4:		
            runtextpos=pos;
            return;

   	        // Backtrack loop; EnsureStorage may replace runtrack and runstack, so positions are
   	        // written back before it and the locals reloaded after.
   	        L5:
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

                    case 2:
                        pos=track[trackPos++];
                        goto L2;
                    // Code 3: resume one character further back while the record lasts; with k=3,
                    // positions one, two and three back are tried, then the record is gone.
                    case 3:
                        pos=track[trackPos++];
                        parseMatchStringLength=track[trackPos++];
                        if(parseMatchStringLength>0)
                        {
                            track[--trackPos]=parseMatchStringLength-1;
                            track[--trackPos]=pos-1;
                            track[--trackPos]=3;
                        }
                        goto L1;
                    // Code 4: put the start back on the stack and drop the capture.
                    case 4:
                        stack[--stackPos]=track[trackPos++];
                        runner.Uncapture();
                        continue;

                }
                pos=track[trackPos++];
                goto L4;				
            }

        }
        /// <summary>
        /// Moves runtextpos to the first character in the class a match can begin with. Returns
        /// false with runtextpos at the end if none is found, and false with runtextpos unchanged
        /// if nothing is left to scan.
        /// </summary>
        protected override bool FindFirstChar()
        {
            int position = runtextpos;
            string text = runtext;
            int remaining = runtextend-position;
            if(remaining>0)
            {
                while(!RegexRunner.CharInClass(Char.ToLower(text[position++],System.Globalization.CultureInfo.CurrentCulture),"\0\u0004\0&'<="))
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
            runtrackcount=6;
        }
    }
}
