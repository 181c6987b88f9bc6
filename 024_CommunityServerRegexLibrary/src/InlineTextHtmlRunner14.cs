/*
 * Runs the script-or-style pattern for the Regex runtime. FindFirstChar skips to the next '<', and
 * Go tries a match there using down-growing stack and track arrays plus the backtrack loop at L11.
 * The script branch (up to L3) and the style branch (L4 to L8) have the same shape: a literal
 * opening, then a greedy [^>]* that can give characters back. Next comes a negative lookbehind
 * that rejects a '/' just before the '>', then the '>' itself, a lazy .*? that takes one more
 * character per backtrack, and the literal closing tag. The branches use separate codes for their
 * own steps but share codes 4 and 6, and both finish at L9 with capture code 11.
 */
using System;
using System.Text.RegularExpressions;
namespace CommunityServer.RegexLibrary
{
    internal class InlineTextHtmlRunner14:RegexRunner
    {
        protected override void Go()
        {
            InlineTextHtmlRunner14 runner = this;
            int pos;
            string text = runtext;
            int trackPos;
            int[] track;
            int stackPos;
            int[] stack;
            int iter22Length,iter22Position;
            int parseMatchStringLength;
            int runtextbeg = runner.runtextbeg;
            int textEnd = runner.runtextend;
            pos = runtextpos;
            track = runtrack;
            trackPos = runtrackpos;
            stack = runstack;
            stackPos = runstackpos;
            // Bottom record, saved match start, and code 2, which sends a failed script branch to
            // the style branch at L4.
            track[--trackPos]=pos;
            track[--trackPos]=0;
            stack[--stackPos]=pos;
            track[--trackPos]=1;
            track[--trackPos]=pos;
            track[--trackPos]=2;
            // Script branch: '<script' compared after ToLower, needing seven characters left.
            if(7>textEnd-pos||Char.ToLower(text[pos],System.Globalization.CultureInfo.CurrentCulture)!=60||Char.ToLower(text[pos+1],System.Globalization.CultureInfo.CurrentCulture)!=115||Char.ToLower(text[pos+2],System.Globalization.CultureInfo.CurrentCulture)!=99||Char.ToLower(text[pos+3],System.Globalization.CultureInfo.CurrentCulture)!=114||Char.ToLower(text[pos+4],System.Globalization.CultureInfo.CurrentCulture)!=105||Char.ToLower(text[pos+5],System.Globalization.CultureInfo.CurrentCulture)!=112||Char.ToLower(text[pos+6],System.Globalization.CultureInfo.CurrentCulture)!=116)
            {
                goto L11;
            }
            pos+=7;
            // Greedy [^>]*: scan to the next '>' or the end. Unlike [^>]+, no character is
            // required, so taking zero characters is allowed.
            iter22Length=(parseMatchStringLength=textEnd-pos)+1;
            string scanText;
            int scanIndex;
            do
            {
                if (--iter22Length <= 0)
                {
                    goto L0;
                }
                scanText = text;
                scanIndex = pos;
                pos = scanIndex + 1;
            }
            while (Char.ToLower(scanText[scanIndex],System.Globalization.CultureInfo.CurrentCulture)!='>');
            pos--;
            // When k>0 characters were taken, code 3 lets backtracking give them back one at a
            // time, each retry resuming at L1.
            L0:

            if(parseMatchStringLength>iter22Length)
            {
                track[--trackPos]=parseMatchStringLength-iter22Length-1;
                track[--trackPos]=pos-1;
                track[--trackPos]=3;
            }
            // Lookbehind (?<!/): the stack saves the track position as a distance from the array's
            // end, so the value stays valid if EnsureStorage grows the array. It also saves the
            // capture count from Crawlpos. Code 4 would drop those two entries; code 5 with pos
            // marks where to resume if the '/' test fails.
            L1:		
            stack[--stackPos]=runtrack.Length-trackPos;
            stack[--stackPos]=runner.Crawlpos();
            track[--trackPos]=4;
            track[--trackPos]=pos;
            track[--trackPos]=5;
            // Inner test: is the character before pos a '/'? If not, or if pos is at runtextbeg,
            // the assertion holds and backtracking meets code 5, which resumes at L2.
            if(pos<=runtextbeg||Char.ToLower(text[--pos],System.Globalization.CultureInfo.CurrentCulture)!=47)
            {
                goto L11;
            }
            // A '/' was found, so the negative lookbehind fails. The code drops the saved entries,
            // cuts track back to its state before the lookbehind, undoes captures taken since, and
            // backtracks into [^>]*.
            iter22Position=stack[stackPos++];
            trackPos=runtrack.Length-stack[stackPos++];
            if(iter22Position!=runner.Crawlpos())
            {
                do
                {
                    runner.Uncapture();
                }
                while (iter22Position!=runner.Crawlpos());
            }
            goto L11;
            // The assertion held: restore track to where it stood before the lookbehind, then push
            // code 6 with the capture count so later backtracking undoes captures made after this
            // point.
            L2:
            iter22Length=stack[stackPos++];
            trackPos=runtrack.Length-stack[stackPos++];
            track[--trackPos]=iter22Length;
            track[--trackPos]=6;
            // The '>' that ends the opening tag.
            if(pos>=textEnd||Char.ToLower(text[pos++],System.Globalization.CultureInfo.CurrentCulture)!=62)
            {
                goto L11;
            }
            // Lazy .*?: first try zero characters; if text remains, code 7 stores the count left
            // and pos so backtracking can take one more character.
            if((parseMatchStringLength=textEnd-pos)>0)
            {
                track[--trackPos]=parseMatchStringLength-1;
                track[--trackPos]=pos;
                track[--trackPos]=7;
            }
            // Closing '</script>' (nine characters); on failure, code 7 extends the lazy run. For
            // '<script>ab</script>', the tag is tried at 'a', then at 'b', and matches on the
            // third try.
            L3:
            if(9>textEnd-pos||Char.ToLower(text[pos],System.Globalization.CultureInfo.CurrentCulture)!=60||Char.ToLower(text[pos+1],System.Globalization.CultureInfo.CurrentCulture)!=47||Char.ToLower(text[pos+2],System.Globalization.CultureInfo.CurrentCulture)!=115||Char.ToLower(text[pos+3],System.Globalization.CultureInfo.CurrentCulture)!=99||Char.ToLower(text[pos+4],System.Globalization.CultureInfo.CurrentCulture)!=114||Char.ToLower(text[pos+5],System.Globalization.CultureInfo.CurrentCulture)!=105||Char.ToLower(text[pos+6],System.Globalization.CultureInfo.CurrentCulture)!=112||Char.ToLower(text[pos+7],System.Globalization.CultureInfo.CurrentCulture)!=116||Char.ToLower(text[pos+8],System.Globalization.CultureInfo.CurrentCulture)!=62)
            {
                goto L11;
            }
            pos+=9;
            goto L9;
            // Style branch, reached only through code 2. It repeats the same steps with '<style',
            // codes 8, 9 and 10, and the eight-character '</style>'.
            L4:	
            if(6>textEnd-pos||Char.ToLower(text[pos],System.Globalization.CultureInfo.CurrentCulture)!=60||Char.ToLower(text[pos+1],System.Globalization.CultureInfo.CurrentCulture)!=115||Char.ToLower(text[pos+2],System.Globalization.CultureInfo.CurrentCulture)!=116||Char.ToLower(text[pos+3],System.Globalization.CultureInfo.CurrentCulture)!=121||Char.ToLower(text[pos+4],System.Globalization.CultureInfo.CurrentCulture)!=108||Char.ToLower(text[pos+5],System.Globalization.CultureInfo.CurrentCulture)!=101)
            {
                goto L11;
            }
            pos+=6;
            iter22Length=(parseMatchStringLength=textEnd-pos)+1;
            string styleText;
            int styleIndex;
            do
            {
                if (--iter22Length <= 0)
                {
                    goto L5;
                }
                styleText = text;
                styleIndex = pos;
                pos = styleIndex + 1;
            }
            while (Char.ToLower(styleText[styleIndex],System.Globalization.CultureInfo.CurrentCulture)!='>');
            pos--;
            L5:

            if(parseMatchStringLength>iter22Length)
            {
                track[--trackPos]=parseMatchStringLength-iter22Length-1;
                track[--trackPos]=pos-1;
                track[--trackPos]=8;
            }
            L6:
            stack[--stackPos]=runtrack.Length-trackPos;
            stack[--stackPos]=runner.Crawlpos();
            track[--trackPos]=4;
            track[--trackPos]=pos;
            track[--trackPos]=9;
            if(pos<=runtextbeg||Char.ToLower(text[--pos],System.Globalization.CultureInfo.CurrentCulture)!=47)
            {
                goto L11;
            }
            iter22Position=stack[stackPos++];
            trackPos=runtrack.Length-stack[stackPos++];
            if(iter22Position!=runner.Crawlpos())
            {
                do
                {
                    runner.Uncapture();
                }
                while (iter22Position!=runner.Crawlpos());
            }
            goto L11;
            L7:
            iter22Length=stack[stackPos++];
            trackPos=runtrack.Length-stack[stackPos++];
            track[--trackPos]=iter22Length;
            track[--trackPos]=6;
            if(pos>=textEnd||Char.ToLower(text[pos++],System.Globalization.CultureInfo.CurrentCulture)!=62)
            {
                goto L11;
            }
            if((parseMatchStringLength=textEnd-pos)>0)
            {
                track[--trackPos]=parseMatchStringLength-1;
                track[--trackPos]=pos;
                track[--trackPos]=10;
            }
            L8:
            if(8>textEnd-pos||Char.ToLower(text[pos],System.Globalization.CultureInfo.CurrentCulture)!=60||Char.ToLower(text[pos+1],System.Globalization.CultureInfo.CurrentCulture)!=47||Char.ToLower(text[pos+2],System.Globalization.CultureInfo.CurrentCulture)!=115||Char.ToLower(text[pos+3],System.Globalization.CultureInfo.CurrentCulture)!=116||Char.ToLower(text[pos+4],System.Globalization.CultureInfo.CurrentCulture)!=121||Char.ToLower(text[pos+5],System.Globalization.CultureInfo.CurrentCulture)!=108||Char.ToLower(text[pos+6],System.Globalization.CultureInfo.CurrentCulture)!=101||Char.ToLower(text[pos+7],System.Globalization.CultureInfo.CurrentCulture)!=62)
            {
                goto L11;
            }
            pos+=8;
            // Either branch succeeds here: pop the match start, record group 0, and push code 11
            // to undo it.
            L9:
            iter22Position=stack[stackPos++];
            runner.Capture(0,iter22Position,pos);
            track[--trackPos]=iter22Position;
            track[--trackPos]=11;
            L10:		
            runtextpos=pos;
            return;

   	    // Backtrack loop; EnsureStorage may reallocate the arrays, hence the write-back and reload
   	    // around it.
   	    L11:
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
                        goto L4;
                    // Code 3: resume one character earlier in [^>]*, keeping the record while
                    // characters remain to give back.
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
                    // Code 4: discard the two lookbehind entries on the stack.
                    case 4:
                        stackPos+=2;
                        continue;

                    // Code 5: the '/' test failed, so the assertion holds; continue after the
                    // lookbehind.
                    case 5:
                        pos=track[trackPos++];
                        goto L2;
                    // Code 6: undo every capture made after the saved capture count.
                    case 6:
                        iter22Position=track[trackPos++];
                        if(iter22Position!=runner.Crawlpos())
                        {
                            do
                            {
                                runner.Uncapture();
                            }
                            while (iter22Position!=runner.Crawlpos());
                        }
                        continue;

                    // Code 7: take one more character into .*? if it is in the class tested here,
                    // otherwise keep backtracking. The record is renewed while characters remain.
                    case 7:
                        pos=track[trackPos++];
                        parseMatchStringLength=track[trackPos++];
                        if(!RegexRunner.CharInClass(Char.ToLower(text[pos++],System.Globalization.CultureInfo.CurrentCulture),"\0\u0001\0\0"))
                        {
                            continue;
                        }
                        if(parseMatchStringLength>0)
                        {
                            track[--trackPos]=parseMatchStringLength-1;
                            track[--trackPos]=pos;
                            track[--trackPos]=7;
                        }
                        goto L3;
                    // Code 8: as code 3, for the style branch's [^>]*.
                    case 8:
                        pos=track[trackPos++];
                        parseMatchStringLength=track[trackPos++];
                        if(parseMatchStringLength>0)
                        {
                            track[--trackPos]=parseMatchStringLength-1;
                            track[--trackPos]=pos-1;
                            track[--trackPos]=8;
                        }
                        goto L6;
                    // Code 9: as code 5, resuming at L7.
                    case 9:
                        pos=track[trackPos++];
                        goto L7;
                    // Code 10: as code 7 for the style branch, retrying '</style>'.
                    case 10:
                        pos=track[trackPos++];
                        parseMatchStringLength=track[trackPos++];
                        if(!RegexRunner.CharInClass(Char.ToLower(text[pos++],System.Globalization.CultureInfo.CurrentCulture),"\0\u0001\0\0"))
                        {
                            continue;
                        }
                        if(parseMatchStringLength>0)
                        {
                            track[--trackPos]=parseMatchStringLength-1;
                            track[--trackPos]=pos;
                            track[--trackPos]=10;
                        }
                        goto L8;
                    case 11:
                        stack[--stackPos]=track[trackPos++];
                        runner.Uncapture();
                        continue;

                }
                // Code 0: restore the first position and return without a capture.
                pos=track[trackPos++];
                goto L10;				
            }

        }
        /// <summary>
        /// Advances runtextpos to the next '&lt;', since both branches begin with one; returns
        /// false when none remains.
        /// </summary>
        protected override bool FindFirstChar()
        {
            int position = runtextpos;
            string text = runtext;
            int remaining = runtextend-position;
            if(remaining>0)
            {
                while(Char.ToLower(text[position++],System.Globalization.CultureInfo.CurrentCulture)!=60)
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
            runtrackcount=17;
        }
    }
}
