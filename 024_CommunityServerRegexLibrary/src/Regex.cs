/*
 * Holds two hand-built matchers on the RegexRunner base. Each public Regex subclass fills in its
 * pattern text, options, capture layout and a factory, and the factory supplies the runner that
 * does the work. On each try, FindFirstChar skips ahead to a place where the pattern's fixed
 * literal can start, and then Go matches from there. Go uses two int arrays that fill from the end
 * downward: runtrack holds backtrack records, a code on top with its saved values below it, and
 * runstack holds group start positions and saved states. Go runs a loop over numbered frames, and
 * any failed step jumps to the default frame, which pops a code and resumes wherever that code
 * says.
 */
#pragma warning disable 1591

namespace CommunityServer.RegexLibrary {
    using System;
    using System.Collections;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Runner for "&lt;/script.*&gt;". It matches the literal case-sensitively, then any run of
    /// non-newline chars, then '&gt;'. Because ".*" is greedy, the last '&gt;' on that line ends
    /// the match, so "&lt;/script a&gt;b&gt;" matches up to the second '&gt;'.
    /// </summary>
    internal class ScriptBlockTagEndRunner113 : RegexRunner {
        /// <summary>
        /// Tries one match at runtextpos. On success it records group 0 and leaves runtextpos at
        /// the match end. On failure it returns with no capture.
        /// </summary>
        protected override void Go() {
            ScriptBlockTagEndRunner113 fp = this;
            // Frame numbers for the dispatch loop: 0 goes to backtracking, 1 tries the final '>',
            // and 2 ends the call.
            const int TrackFail = 0;
            const int Trackframe1 = 1;
            const int Trackframe2 = 2;
            int pos;
            string runtext = base.runtext;
            int[] runtrack;
            int runtrackpos;
            int[] runstack;
            int runstackpos;
            int temp, len;
            int Stack, Stop;
            int frame;

            Stop = runtextend;

            // Working copies of the base fields. They are written back before EnsureStorage and
            // reloaded after it, since that call may replace the arrays.
            pos = base.runtextpos;
            runtrack = base.runtrack;
            runtrackpos = base.runtrackpos;
            runstack = base.runstack;
            runstackpos = base.runstackpos;
            // Bottom record: code 0 with the start position. Popping it ends the call with no
            // capture, which is how the whole attempt fails.
            runtrack[--runtrackpos] = pos;
            runtrack[--runtrackpos] = 0;
            // Start of group 0. Code 1 lets a backtrack drop it again.
            runstack[--runstackpos] = pos;
            runtrack[--runtrackpos] = 1;
            //"</script"
            if (Stop - pos < 8 || runtext[pos] != '<' || runtext[pos+1] != '/' || runtext[pos+2] != 's' || runtext[pos+3] != 'c' || runtext[pos+4] != 'r' || runtext[pos+5] != 'i' || runtext[pos+6] != 'p' || runtext[pos+7] != 't') {
                // Either fewer than 8 chars are left or the literal differs. Backtracking then
                // falls straight to the bottom record.
                frame = TrackFail;
            }
            else {
                pos += 8;
                //".*"
                len = Stop - pos;
                temp = len + 1;
                while (--temp > 0) {
                    if (runtext[pos++] == '\n') {
                        // Steps back so the newline is not taken; '.' stops before it.
                        pos--;
                        break;
                    }
                }
                // A record is pushed only when at least one char was taken. It holds the count
                // that can still be given back and a position one char shorter.
                if (len > temp) {
                    runtrack[--runtrackpos] = len - temp - 1;
                    // Example: for "</script>x", pos is 10 after the scan and the record is (1, 9,
                    // 2). '>' fails at 10, code 2 retries at 9 ('x') and then at 8 ('>'), which
                    // succeeds, so the match is "</script>".
                    runtrack[--runtrackpos] = pos - 1;
                    runtrack[--runtrackpos] = 2;
                }
                frame = Trackframe1;
            }

            while (true) {
                switch (frame) {
                    case Trackframe1:
                        //">"
                        if (pos >= Stop || runtext[pos++] != '>') {
                            frame = TrackFail;
                            break;
                        }
                        // Pops the group 0 start and records the span. Code 3 keeps that start so
                        // a backtrack can undo the capture.
                        Stack = runstack[runstackpos++];
                        Capture(0, Stack, pos);
                        runtrack[--runtrackpos] = Stack;
                        runtrack[--runtrackpos] = 3;
                        frame = Trackframe2;
                        break;

                    // Reached on success with pos after '>', and also from the bottom record with
                    // pos at the start and nothing captured.
                    case Trackframe2:
                        base.runtextpos = pos;
                        return;

                    default:
                        // Positions are stored before EnsureStorage so it can grow the arrays, and
                        // every local is reloaded after it.
                        base.runtrackpos = runtrackpos;
                        base.runstackpos = runstackpos;
                        fp.EnsureStorage();
                        runtrackpos = base.runtrackpos;
                        runstackpos = base.runstackpos;
                        runtrack = base.runtrack;
                        runstack = base.runstack;

                        switch (runtrack[runtrackpos++]) {
                            case 1:
                                // Code 1 drops the runstack entry pushed by the matching forward
                                // step.
                                runstackpos ++;
                                break;

                            case 2:
                                // Code 2 moves pos back one char. While chars remain, it re-pushes
                                // itself one shorter, then retries '>'.
                                pos = runtrack[runtrackpos++];
                                temp = runtrack[runtrackpos++];
                                if (temp > 0) {
                                    runtrack[--runtrackpos] = temp - 1;
                                    runtrack[--runtrackpos] = pos - 1;
                                    runtrack[--runtrackpos] = 2;
                                }
                                frame = Trackframe1;
                                break;

                            case 3:
                                // Code 3 pushes the group 0 start back and removes the capture.
                                runstack[--runstackpos] = runtrack[runtrackpos++];
                                Uncapture();
                                break;

                            default:
                                // Code 0 means every option failed. Go restores the start and
                                // leaves without a capture.
                                pos = runtrack[runtrackpos++];
                                frame = Trackframe2;
                                break;
                        }
                        break;
                }
            }
        }

        //Looks for "</script" by its last character 't'
        protected override bool FindFirstChar() {
            int pos;
            string runtext = base.runtext;
            int i;
            int Stop = runtextend;
            // pos aims at the last char of an 8-char window that begins at runtextpos.
            pos = runtextpos+7;

            while (pos < Stop) {
                char ch = runtext[pos];
                // Each shift lines the char up with its rightmost place in "</script". For
                // example, 'r' is at index 4, so the shift is 7 - 4 = 3. A char not in the literal
                // lets the window skip all 8.
                if (ch != 't') {
                    switch (ch) {
                        case '/' : pos += 6; break;

                        case '<' : pos += 7; break;

                        case 'c' : pos += 4; break;

                        case 'i' : pos += 2; break;

                        case 'p' : pos += 1; break;

                        case 'r' : pos += 3; break;

                        case 's' : pos += 5; break;

                        default: pos += 8; break;
                    }
                    continue;
                }
                // A 't' was found, so the 7 chars before it are compared backward. Since pos began
                // at runtextpos + 7, i never drops below runtextpos.
                i = pos;
                if (
                    runtext[i=i-1]!='p'
                    ||runtext[i=i-1]!='i'
                    ||runtext[i=i-1]!='r'
                    ||runtext[i=i-1]!='c'
                    ||runtext[i=i-1]!='s'
                    ||runtext[i=i-1]!='/'
                    ||runtext[i=i-1]!='<'
                ) {
                    // Mismatch: moves by one and keeps scanning.
                    pos += 1;
                    continue;
                }

                runtextpos = i;//Must be at '<'
                return true;
            }

            // No candidate is left, so runtextpos goes to the end and false reports no match from
            // here.
            runtextpos = runtextend;

            return false;
        }

        protected override void InitTrackCount() {
            // Count the base reads when it sizes runtrack and runstack.
            base.runtrackcount = 4;
        }
    }

    /// <summary>
    /// Factory set by the ScriptBlockTagEnd constructor. Each call returns a new runner.
    /// </summary>
    internal class ScriptBlockTagEndFactory113 : RegexRunnerFactory {
        protected override RegexRunner CreateInstance() {
            return new ScriptBlockTagEndRunner113();
        }

    
    }

    /// <summary>
    /// A regular expression for CatchTag End Scripts
    /// </summary>
    public class ScriptBlockTagEnd : Regex {
        /// <summary>
        /// Sets the protected Regex fields directly. pattern is the text form, and matching runs
        /// through the factory's runner. capsize 1 means group 0 only. InitializeReferences is
        /// called after the fields are set.
        /// </summary>
        public ScriptBlockTagEnd() {
            pattern = "</script.*>";
            roptions = RegexOptions.None;
            factory = new ScriptBlockTagEndFactory113();
            capsize = 1;
            InitializeReferences();
        }
    }
    
    
    
    
    /// <summary>
    /// Runner for a case-insensitive pattern. It matches "&amp;lt;" with an optional '/', then one
    /// of four prefixes and the rest of the line. The match is rejected when "&amp;gt;" appears
    /// anywhere from the start position to the end of that line.
    /// </summary>
    internal class MultilineTagStartRunner114 : RegexRunner {
        /// <summary>
        /// Each char is lowered with the current culture before it is compared with lower-case
        /// literals. Under a culture such as Turkish, 'I' lowers to a dotless i, which does not
        /// equal 'i'.
        /// </summary>
        protected override void Go() {
            MultilineTagStartRunner114 fp = this;
            // Frame numbers: 1 tests "&gt;" inside the lookahead and 2 continues after it. 3
            // closes group a, and 4 to 6 try the later alternatives. 7 (Block_1) closes group 1, 8
            // closes b and 0, and 9 ends the call.
            const int TrackFail = 0;
            const int Trackframe1 = 1;
            const int Trackframe2 = 2;
            const int Trackframe3 = 3;
            const int Trackframe4 = 4;
            const int Trackframe5 = 5;
            const int Trackframe6 = 6;
            const int Block_1 = 7;
            const int Trackframe7 = 8;
            const int Done = 9;
            int pos;
            string runtext = base.runtext;
            int[] runtrack;
            int runtrackpos;
            int[] runstack;
            int runstackpos;
            int temp, len;
            int Stack, Stop;
            int frame;
            Stop = runtextend;

            pos = base.runtextpos;
            runtrack = base.runtrack;
            runtrackpos = base.runtrackpos;
            runstack = base.runstack;
            runstackpos = base.runstackpos;
            // Bottom record (code 0) and the group 0 start (code 1), as in the other runner.
            runtrack[--runtrackpos] = pos;
            runtrack[--runtrackpos] = 0;
            runstack[--runstackpos] = pos;
            runtrack[--runtrackpos] = 1;
            // Saves the lookahead state on runstack: first the track depth, stored as a distance
            // from the array end, then the capture count.
            runstack[--runstackpos] = runtrack.Length-runtrackpos;
            runstack[--runstackpos] = Crawlpos();
            // Code 2 pops both saved entries on backtrack.
            runtrack[--runtrackpos] = 2;
            // Code 3 with the start position. It is reached only after every "&gt;" test inside
            // the lookahead has failed, and it sends control to Trackframe2, so the negative
            // lookahead passes.
            runtrack[--runtrackpos] = pos;
            runtrack[--runtrackpos] = 3;
            //"(?!.*&gt;)"
            len = Stop-pos;
            temp = len + 1;
            while (--temp > 0) {
                // ".*" in the lookahead scans to the end of the line. Backtracking then tries
                // "&gt;" at each earlier position, so any "&gt;" later on the line is found.
                if (char.ToLower(runtext[pos++],System.Globalization.CultureInfo.CurrentCulture)=='\n') {
                    pos--;
                    break;
                }
            }
            // Give-back record for this scan, under code 4.
            if (len > temp) {
                runtrack[--runtrackpos] = len - temp - 1;
                runtrack[--runtrackpos] = pos - 1;
                runtrack[--runtrackpos] = 4;
            }
            frame = Trackframe1;

            while (true) {
                switch (frame) {
                    case Trackframe1:
                        //"&gt;" inside the negative lookahead
                        if (Stop-pos < 4
                        || char.ToLower(runtext[pos],System.Globalization.CultureInfo.CurrentCulture)!='&'
                        || char.ToLower(runtext[pos+1],System.Globalization.CultureInfo.CurrentCulture)!='g'
                        || char.ToLower(runtext[pos+2],System.Globalization.CultureInfo.CurrentCulture)!='t'
                        || char.ToLower(runtext[pos+3],System.Globalization.CultureInfo.CurrentCulture)!=';'
                        ) {
                            // No "&gt;" here, so Go backtracks. Code 4 tries one char earlier each
                            // time, down to the start, before code 3 is popped.
                            frame = TrackFail;
                            break;
                        }
                        // "&gt;" was found, so the negative lookahead must fail. The saved track
                        // depth and captures are restored, and the whole attempt at this position
                        // fails.
                        pos+=4;
                        // Cutting runtrack back to the saved depth drops codes 2 and 3 and every
                        // record made inside the lookahead. The next backtrack then reaches code 1
                        // and the bottom record, and the attempt fails.
                        Stack = runstack[runstackpos++];
                        runtrackpos = runtrack.Length-runstack[runstackpos++];
                        if (Stack != Crawlpos()) {
                            do {Uncapture();} while (Stack != Crawlpos());
                        }
                        frame = TrackFail;
                        break;

                    case Trackframe2:
                        // The lookahead passed, so it is restored the same way. Code 5 keeps the
                        // capture count so a later backtrack can undo any capture made after this
                        // point.
                        Stack = runstack[runstackpos++];
                        runtrackpos = runtrack.Length-runstack[runstackpos++];
                        runtrack[--runtrackpos] = Stack;
                        runtrack[--runtrackpos] = 5;
                        // Start of group a, with code 1.
                        runstack[--runstackpos] = pos;
                        runtrack[--runtrackpos] = 1;
                        //"&lt;"
                        if (Stop-pos < 4
                        || char.ToLower(runtext[pos],System.Globalization.CultureInfo.CurrentCulture)!='&'
                        || char.ToLower(runtext[pos+1],System.Globalization.CultureInfo.CurrentCulture)!='l'
                        || char.ToLower(runtext[pos+2],System.Globalization.CultureInfo.CurrentCulture)!='t'
                        || char.ToLower(runtext[pos+3],System.Globalization.CultureInfo.CurrentCulture)!=';'
                        ) {
                            frame = TrackFail;
                            break;
                        }
                        pos+=4;
                        //"/?"
                        temp = Stop-pos;
                        // "/?" takes at most one char, and none at the end of text. For
                        // "&lt;/asp:", len is 1 and the '/' is eaten, with a backtrack point that
                        // gives it back.
                        if (Stop-pos >= 1) temp = 1;
                        len = temp;
                        temp = len + 1;
                        // The same take-and-give-back scan, limited to one '/', under code 6.
                        while (--temp > 0) {
                            if (char.ToLower(runtext[pos++],System.Globalization.CultureInfo.CurrentCulture)!='/') {
                                pos--;
                                break;
                            }
                        }
                        if (len > temp) {
                            runtrack[--runtrackpos] = len - temp - 1;
                            runtrack[--runtrackpos] = pos - 1;
                            runtrack[--runtrackpos] = 6;
                        }
                        frame = Trackframe3;
                        break;

                    case Trackframe3:
                        Stack = runstack[runstackpos++];
                        // Closes group "a" (number 2) over "&lt;" and any '/'. Two stack entries
                        // are pushed next for the starts of "b" and group 1.
                        Capture(2, Stack, pos);
                        runtrack[--runtrackpos] = Stack;
                        runtrack[--runtrackpos] = 7;
                        runstack[--runstackpos] = pos;
                        runtrack[--runtrackpos] = 1;
                        runstack[--runstackpos] = pos;
                        runtrack[--runtrackpos] = 1;
                        // Code 8 with pos: if "asp:" or anything after it fails, backtracking
                        // tries the next alternative at the same position through Trackframe4.
                        runtrack[--runtrackpos] = pos;
                        runtrack[--runtrackpos] = 8;
                        //"asp:"
                        if (Stop-pos < 4 || char.ToLower(runtext[pos],System.Globalization.CultureInfo.CurrentCulture)!='a' || char.ToLower(runtext[pos+1],System.Globalization.CultureInfo.CurrentCulture)!='s' || char.ToLower(runtext[pos+2],System.Globalization.CultureInfo.CurrentCulture)!='p' || char.ToLower(runtext[pos+3],System.Globalization.CultureInfo.CurrentCulture)!=':') {
                            frame = TrackFail;
                            break;
                        }
                        pos+=4;
                        frame = Block_1;
                        break;

                    /*                "template"                           */
                    case Trackframe4:
                        // Code 9 chains to the "property" alternative in the same way.
                        runtrack[--runtrackpos] = pos;
                        runtrack[--runtrackpos] = 9;
                        if (Stop-pos < 8 || char.ToLower(runtext[pos],System.Globalization.CultureInfo.CurrentCulture)!='t' || char.ToLower(runtext[pos+1],System.Globalization.CultureInfo.CurrentCulture)!='e' || char.ToLower(runtext[pos+2],System.Globalization.CultureInfo.CurrentCulture)!='m' || char.ToLower(runtext[pos+3],System.Globalization.CultureInfo.CurrentCulture)!='p' || char.ToLower(runtext[pos+4],System.Globalization.CultureInfo.CurrentCulture)!='l' || char.ToLower(runtext[pos+5],System.Globalization.CultureInfo.CurrentCulture)!='a' || char.ToLower(runtext[pos+6],System.Globalization.CultureInfo.CurrentCulture)!='t' || char.ToLower(runtext[pos+7],System.Globalization.CultureInfo.CurrentCulture)!='e') {
                            frame = TrackFail;
                            break;
                        }
                        pos+=8;
                        frame = Block_1;
                        break;

                    /*                "property"                           */
                    case Trackframe5:
                        // Code 10 chains to the last alternative.
                        runtrack[--runtrackpos] = pos;
                        runtrack[--runtrackpos] = 10;
                        if (Stop-pos < 8 || char.ToLower(runtext[pos],System.Globalization.CultureInfo.CurrentCulture)!='p' || char.ToLower(runtext[pos+1],System.Globalization.CultureInfo.CurrentCulture)!='r' || char.ToLower(runtext[pos+2],System.Globalization.CultureInfo.CurrentCulture)!='o' || char.ToLower(runtext[pos+3],System.Globalization.CultureInfo.CurrentCulture)!='p' || char.ToLower(runtext[pos+4],System.Globalization.CultureInfo.CurrentCulture)!='e' || char.ToLower(runtext[pos+5],System.Globalization.CultureInfo.CurrentCulture)!='r' || char.ToLower(runtext[pos+6],System.Globalization.CultureInfo.CurrentCulture)!='t' || char.ToLower(runtext[pos+7],System.Globalization.CultureInfo.CurrentCulture)!='y') {
                            frame = TrackFail;
                            break;
                        }
                        pos+=8;
                        frame = Block_1;
                        break;

                    /*                "IBuySpy:"                           */
                    case Trackframe6:
                        // Last alternative, so no record is pushed. If it fails, backtracking
                        // reaches group a, where a taken '/' is given back and the alternatives
                        // run again.
                        if (Stop-pos < 8 || char.ToLower(runtext[pos],System.Globalization.CultureInfo.CurrentCulture)!='i' || char.ToLower(runtext[pos+1],System.Globalization.CultureInfo.CurrentCulture)!='b' || char.ToLower(runtext[pos+2],System.Globalization.CultureInfo.CurrentCulture)!='u' || char.ToLower(runtext[pos+3],System.Globalization.CultureInfo.CurrentCulture)!='y' || char.ToLower(runtext[pos+4],System.Globalization.CultureInfo.CurrentCulture)!='s' || char.ToLower(runtext[pos+5],System.Globalization.CultureInfo.CurrentCulture)!='p' || char.ToLower(runtext[pos+6],System.Globalization.CultureInfo.CurrentCulture)!='y' || char.ToLower(runtext[pos+7],System.Globalization.CultureInfo.CurrentCulture)!=':') {
                            frame = TrackFail;
                            break;
                        }
                        pos+=8;
                        frame = Block_1;
                        break;

                    case Block_1:
                        // Pops the group 1 start, which Trackframe3 pushed last. Code 7 undoes the
                        // capture on backtrack.
                        Stack = runstack[runstackpos++];
                        Capture(1, Stack, pos);
                        runtrack[--runtrackpos] = Stack;
                        runtrack[--runtrackpos] = 7;
                        //".*"
                        len = Stop-pos;
                        temp = len + 1;
                        while (--temp > 0) {
                            if (char.ToLower(runtext[pos++],System.Globalization.CultureInfo.CurrentCulture)=='\n') {
                                pos--;
                                break;
                            }
                        }
                        if (len > temp) {
                            runtrack[--runtrackpos] = len - temp - 1;
                            runtrack[--runtrackpos] = pos - 1;
                            runtrack[--runtrackpos] = 11;
                        }
                        frame = Trackframe7;
                        break;

                    case Trackframe7:
                        Stack = runstack[runstackpos++];
                        // "b" (number 3) and group 0 both end at the current position. Group 0
                        // starts where "&lt;" began, because the lookahead consumes nothing.
                        Capture(3, Stack, pos);
                        runtrack[--runtrackpos] = Stack;
                        runtrack[--runtrackpos] = 7;
                        // Pops the group 0 start pushed at the top of Go.
                        Stack = runstack[runstackpos++];
                        Capture(0, Stack, pos);
                        runtrack[--runtrackpos] = Stack;
                        runtrack[--runtrackpos] = 7;
                        frame = Done;
                        break;

                    case Done:
                        // Reached on success, or from the bottom record with no capture.
                        base.runtextpos = pos;
                        return;

                    default:
                        // Same storage sync as the other runner: store positions, grow the arrays,
                        // reload.
                        base.runtrackpos = runtrackpos;
                        base.runstackpos = runstackpos;
                        fp.EnsureStorage();
                        runtrackpos = base.runtrackpos;
                        runstackpos = base.runstackpos;
                        runtrack = base.runtrack;
                        runstack = base.runstack;

                        switch (runtrack[runtrackpos++]) {
                            case 1:
                                // Code 1 drops one runstack entry.
                                runstackpos ++;
                                break;

                            case 2:
                                // Code 2 drops the two lookahead entries, the capture count and
                                // the track depth.
                                runstackpos += 2;
                                break;

                            case 3:
                                // Code 3: the lookahead body failed everywhere, so matching
                                // resumes after it at the saved start.
                                pos = runtrack[runtrackpos++];
                                frame = Trackframe2;
                                break;

                            case 4:
                                // Code 4 gives back one scanned char and tests "&gt;" there.
                                pos = runtrack[runtrackpos++];
                                temp = runtrack[runtrackpos++];
                                if (temp > 0) {
                                    runtrack[--runtrackpos] = temp - 1;
                                    runtrack[--runtrackpos] = pos - 1;
                                    runtrack[--runtrackpos] = 4;
                                }
                                frame = Trackframe1;
                                break;

                            case 5:
                                // Code 5 uncaptures until the capture count equals the one saved
                                // after the lookahead.
                                Stack = runtrack[runtrackpos++];
                                if (Stack != Crawlpos()) {
                                    do {Uncapture();} while (Stack != Crawlpos());
                                }
                                break;

                            case 6:
                                // Code 6 gives back the '/' and re-enters Trackframe3 without it.
                                pos = runtrack[runtrackpos++];
                                temp = runtrack[runtrackpos++];
                                if (temp > 0) {
                                    runtrack[--runtrackpos] = temp - 1;
                                    runtrack[--runtrackpos] = pos - 1;
                                    runtrack[--runtrackpos] = 6;
                                }
                                frame = Trackframe3;
                                break;

                            case 7:
                                // Code 7 pushes a group start back and removes that group's last
                                // capture. It serves groups 0 to 3.
                                runstack[--runstackpos] = runtrack[runtrackpos++];
                                Uncapture();
                                break;

                            case 8:
                                // Codes 8, 9 and 10 restore the position and move to the next
                                // alternative.
                                pos = runtrack[runtrackpos++];
                                frame = Trackframe4;
                                break;

                            case 9:
                                pos = runtrack[runtrackpos++];
                                frame = Trackframe5;
                                break;

                            case 10:
                                pos = runtrack[runtrackpos++];
                                frame = Trackframe6;
                                break;

                            case 11:
                                // Code 11 gives back one char of the final ".*" and re-enters
                                // Trackframe7.
                                pos = runtrack[runtrackpos++];
                                temp = runtrack[runtrackpos++];
                                if (temp > 0) {
                                    runtrack[--runtrackpos] = temp - 1;
                                    runtrack[--runtrackpos] = pos - 1;
                                    runtrack[--runtrackpos] = 11;
                                }
                                frame = Trackframe7;
                                break;

                            default:
                                // Code 0: no way left, so Go leaves without a capture.
                                pos = runtrack[runtrackpos++];
                                frame = Done;
                                break;
                        }
                        break;
                }
            }
        }

        //Looks for "&lt;" by its last character ';'
        protected override bool FindFirstChar() {
            int pos;
            string runtext = base.runtext;
            int i;
            int Stop = runtextend;
            // Starts at the 4th char, where the ';' of "&lt;" would sit. The lookahead is
            // zero-width, so a match can only start at "&lt;".
            pos = runtextpos+3;

            while (pos < Stop) {
                // Lowered here too, so an upper-case "&LT;" is still found, in step with Go.
                char ch = char.ToLower(runtext[pos],System.Globalization.CultureInfo.CurrentCulture);
                if (ch != ';') {
                    switch (ch) {
                        // '&' is index 0 and ';' is index 3, so the shift is 3. A char not in
                        // "&lt;" lets the window skip all 4.
                        case '&' : pos += 3; break;

                        case 'l' : pos += 2; break;

                        case 't' : pos += 1; break;

                        default: pos += 4; break;
                    }
                    continue;
                }
                // A ';' was found, so the 3 chars before it are compared backward, lowered. Since
                // pos began at runtextpos + 3, i stays in range.
                i = pos;
                if (
                        char.ToLower(runtext[i=i-1],System.Globalization.CultureInfo.CurrentCulture)!='t'
                        || char.ToLower(runtext[i=i-1],System.Globalization.CultureInfo.CurrentCulture)!='l'
                        || char.ToLower(runtext[i=i-1],System.Globalization.CultureInfo.CurrentCulture)!='&'
                ) {
                    // Mismatch: moves by one and keeps scanning.
                    pos += 1;
                    continue;
                }

                runtextpos = i;//Must be at '&'
                return true;
            }

            // No "&lt;" is left, so runtextpos goes to the end and false reports no match.
            runtextpos = runtextend;

            return false;
        }

        protected override void InitTrackCount() {
            // Count the base reads when it sizes runtrack and runstack.
            base.runtrackcount = 22;
        }
    }

    internal class MultilineTagStartFactory114 : RegexRunnerFactory {
        /// <summary>
        /// Creates an instance of MultilineTagStartRunner114.
        /// </summary>
        protected override RegexRunner CreateInstance() {
            // Returns a new runner on each call.
            return new MultilineTagStartRunner114();
        }

    
    }

    /// <summary>
    /// A regular expression for CatchTags
    /// </summary>
    public class MultilineTagStart : Regex {
        /// <summary>
        /// capnames maps each group name to its number, and capslist lists the names in number
        /// order. "a" and "b" get 2 and 3 because the unnamed alternation group takes 1. The
        /// options stay None because the runner lowers each char itself.
        /// </summary>
        public MultilineTagStart() {
            pattern = "(?i)(?!.*&gt;)(?<a>&lt;/?)(?<b>(asp:|template|property|IBuySpy:).*)";
            roptions = RegexOptions.None;
            factory = new MultilineTagStartFactory114();
            // capsize 4 covers groups 0 to 3.
            capnames = new Hashtable();
            capnames.Add("a", 2);
            capnames.Add("b", 3);
            capnames.Add("0", 0);
            capnames.Add("1", 1);
            capslist = new string[]{@"0", @"1", @"a", @"b"};
            capsize = 4;

            InitializeReferences();
        }
    }

}
