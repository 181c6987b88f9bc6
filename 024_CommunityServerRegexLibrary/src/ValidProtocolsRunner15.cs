/*
 * Runs the anchored protocol pattern for the Regex runtime. A match can begin only at runtextbeg,
 * so FindFirstChar accepts just that position and Go fails at once anywhere else. Go first tries
 * 'http', an optional 's' and ':'. Code 2 on the track sends a failure to the '/' branch at L2,
 * and code 3 lets the optional 's' be given back. Success at L3 records group 0; if every choice
 * fails, the bottom record returns with no capture.
 */
using System;
using System.Text.RegularExpressions;
namespace CommunityServer.RegexLibrary
{
    internal class ValidProtocolsRunner15:RegexRunner
    {
        protected override void Go()
        {
            ValidProtocolsRunner15 runner = this;
            int pos;
            string text = runtext;
            int trackPos;
            int[] track;
            int stackPos;
            int[] stack;
            int iter24Length,iter24Position;
            int optionalLength,parseMatchStringLength;
            int runtextbeg = runner.runtextbeg;
            int textEnd = runner.runtextend;
            pos = runtextpos;
            track = runtrack;
            trackPos = runtrackpos;
            stack = runstack;
            stackPos = runstackpos;
            track[--trackPos]=pos;
            track[--trackPos]=0;
            stack[--stackPos]=pos;
            track[--trackPos]=1;
            // The ^ anchor: only runtextbeg can match.
            if(pos>runtextbeg)
            {
                goto L5;
            }
            // Code 2: if the http branch fails, retry at this position with '/'.
            track[--trackPos]=pos;
            track[--trackPos]=2;
            // 'http' compared after ToLower, needing four characters.
            if(4>textEnd-pos||Char.ToLower(text[pos],System.Globalization.CultureInfo.CurrentCulture)!=104||Char.ToLower(text[pos+1],System.Globalization.CultureInfo.CurrentCulture)!=116||Char.ToLower(text[pos+2],System.Globalization.CultureInfo.CurrentCulture)!=116||Char.ToLower(text[pos+3],System.Globalization.CultureInfo.CurrentCulture)!=112)
            {
                goto L5;
            }
            pos+=4;
            // s? takes at most one character, and none when the text ends here; 'http' alone gives
            // optionalLength 0.
            optionalLength=textEnd-pos;
            if(textEnd-pos>=1)
            {
                optionalLength=1;
            }
            parseMatchStringLength=optionalLength;
            iter24Length=optionalLength+1;
            string scanText;
            int scanIndex;
            // Consumes the character only if it is 's', at most once given the limit above.
            do
            {
                if (--iter24Length <= 0)
                {
                    goto L0;
                }
                scanText = text;
                scanIndex = pos;
                pos = scanIndex + 1;
            } 
            while (Char.ToLower(scanText[scanIndex],System.Globalization.CultureInfo.CurrentCulture)==115);
            pos--;
            // If 's' was taken, code 3 allows retrying ':' without it.
            L0:
            if(parseMatchStringLength>iter24Length)
            {
                track[--trackPos]=parseMatchStringLength-iter24Length-1;
                track[--trackPos]=pos-1;
                track[--trackPos]=3;
            }
            // ':' must follow. 'https:' matches six characters; for 'httpx', the ':' test fails,
            // then '/' fails at 'h', so there is no match.
            L1:		
            if(pos>=textEnd||Char.ToLower(text[pos++],System.Globalization.CultureInfo.CurrentCulture)!=58)
            {
                goto L5;
            }
            goto L3;
            L2:
            if(pos>=textEnd||Char.ToLower(text[pos++],System.Globalization.CultureInfo.CurrentCulture)!=47)
            {
                goto L5;
            }
            // Pop the start, record group 0, and push code 4 to undo it.
            L3:
            iter24Position=stack[stackPos++];
            runner.Capture(0,iter24Position,pos);
            track[--trackPos]=iter24Position;
            track[--trackPos]=4;
            L4:		
            runtextpos=pos;
            return;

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
                    case 4:
                        stack[--stackPos]=track[trackPos++];
                        runner.Uncapture();
                        continue;

                }
                // Code 0: return without a capture.
                pos=track[trackPos++];
                goto L4;				
            }

        }
        /// <summary>
        /// Under ^, only runtextbeg qualifies; any later position ends the scan by moving
        /// runtextpos to the end.
        /// </summary>
        protected override bool FindFirstChar()
        {
            if(runtextpos>runtextbeg)
            {
                runtextpos=runtextend;
                return false;
            }
            return true;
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
