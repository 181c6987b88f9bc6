/*
 * Matches the QuoteEmail01 pattern by hand, as a state machine over the RegexRunner fields.
 * FindFirstChar moves runtextpos to the next place where "on" begins, and Go then walks the Step
 * values from Start towards Wrote. As it goes, Go pushes undo frames onto the track array and
 * pushes loop frames and the match start onto the stack array; both arrays grow downward. A failed
 * test switches to Backtrack, which pops the newest track code and resumes at the alternative that
 * code names, or ends the attempt when it reaches the bottom frame pushed at Start. A completed
 * run records group 0 and leaves runtextpos at the end of the match.
 */
using System;
using System.Text.RegularExpressions;
using System.Globalization;

namespace CommunityServer.RegexLibrary {
    internal class QuoteEmail01Runner85 : RegexRunner {
        /// <summary>
        /// Encoded character sets in the form RegexRunner.CharInClass takes; they are only ever
        /// tested through InClass, which lowercases the character first.
        /// </summary>
        private const string SpaceClass = "\u0000\u0000\u0001d";
        private const string DigitClass = "\u0000\u0000\u0001\t";
        private const string WordClass = "\u0000\u0000\n\u0000\u0002\u0004\u0005\u0003\u0001\u0006\t\u0013\u0000";
        private const string SpaceWordClass = "\u0000\u0000\u000bd\u0000\u0002\u0004\u0005\u0003\u0001\u0006\t\u0013\u0000";
        private const string AddressClass = "\u0000\u0006\n.0:;@A\u0000\u0002\u0004\u0005\u0003\u0001\u0006\t\u0013\u0000";

        /// <summary>
        /// One value for each point in the pattern where Go can resume; the numeric codes that
        /// Backtrack pops send control back to one of these.
        /// </summary>
        private enum Step {
            Start,
            DayName,
            DayComma,
            DayLoop,
            Month,
            Day,
            Year,
            CommaGroup,
            Comma,
            CommaLoop,
            At,
            Minutes,
            MeridiemAm,
            MeridiemPm,
            MeridiemUpperAm,
            MeridiemUpperPm,
            MeridiemLoop,
            Name,
            AddressGroup,
            AddressSpace,
            AnchorOpen,
            AnchorClose,
            Address,
            AddressEnd,
            AnchorEnd,
            AddressLoop,
            Wrote,
            Backtrack
        }

        /// <summary>
        /// Runs one match attempt from runtextpos. The base fields are copied into locals, and
        /// positions are written back only around EnsureStorage and on return. A test that consumes
        /// a character advances pos before it checks, so pos can be past the failing character when
        /// Backtrack starts; the frames that matter set pos again themselves.
        /// </summary>
        protected override void Go() {
            string text = runtext;
            int textEnd = runtextend;
            int pos = runtextpos;
            int[] track = runtrack;
            int trackPos = runtrackpos;
            int[] stack = runstack;
            int stackPos = runstackpos;
            // Every attempt begins at Start. The loop leaves only through Wrote or through the
            // default case of Backtrack.
            Step step = Step.Start;

            while (true) {
                switch (step) {
                    case Step.Start: {
                        // Bottom frame: code 0 falls through to the default case, which puts this
                        // position back into runtextpos and ends the attempt with no capture.
                        track[--trackPos] = pos;
                        track[--trackPos] = 0;
                        // Saves the match start for the capture in Wrote; the code 1 frame drops
                        // it again if unwinding goes back past this point.
                        stack[--stackPos] = pos;
                        track[--trackPos] = 1;
                        // LiteralAt lowercases the text, so "On" and "ON" match as well.
                        if (!LiteralAt(text, pos, textEnd, "on")) { step = Step.Backtrack; break; }
                        pos += 2;
                        // Loop frame for the optional day-name group, with counter 0 on top and
                        // start -1 below. Because -1 never equals a position, LoopOnce always
                        // tries the body once. Code 2 discards both slots when unwinding.
                        stack[--stackPos] = -1;
                        stack[--stackPos] = 0;
                        track[--trackPos] = 2;
                        step = Step.DayLoop;
                        break;
                    }

                    // (?:\s\w+,)?
                    case Step.DayName: {
                        // Requires one whitespace and at least one more character. That character
                        // is stepped over, and RunInClass then checks it at text[pos-1], which
                        // gives the mandatory first repetition of the + quantifier.
                        if (pos >= textEnd || !InClass(text[pos++], SpaceClass) || 1 > textEnd - pos) { step = Step.Backtrack; break; }
                        pos++;
                        if (!RunInClass(text, pos, 1, WordClass)) { step = Step.Backtrack; break; }
                        // Takes any further word characters. Code 3 lets Backtrack hand them back
                        // one at a time, retrying DayComma after each.
                        ScanGreedy(text, textEnd, ref pos, int.MaxValue, WordClass, track, ref trackPos, 3);
                        step = Step.DayComma;
                        break;
                    }

                    case Step.DayComma: {
                        if (pos >= textEnd || Lower(text[pos++]) != ',') { step = Step.Backtrack; break; }
                        step = Step.DayLoop;
                        break;
                    }

                    case Step.DayLoop: {
                        // The first visit enters DayName; the second, after DayComma, finds the
                        // counter at 1 and moves on to Month. Code 4 lets a failed body fall back
                        // to skipping the group entirely.
                        step = LoopOnce(track, ref trackPos, stack, ref stackPos, pos, 4, Step.DayName, Step.Month);
                        break;
                    }

                    // \s\w+
                    case Step.Month: {
                        // Same shape as DayName; code 7 gives back month characters one by one so
                        // that Day can be retried.
                        if (pos >= textEnd || !InClass(text[pos++], SpaceClass) || 1 > textEnd - pos) { step = Step.Backtrack; break; }
                        pos++;
                        if (!RunInClass(text, pos, 1, WordClass)) { step = Step.Backtrack; break; }
                        ScanGreedy(text, textEnd, ref pos, int.MaxValue, WordClass, track, ref trackPos, 7);
                        step = Step.Day;
                        break;
                    }

                    // \s\d{1,2}
                    case Step.Day: {
                        if (pos >= textEnd || !InClass(text[pos++], SpaceClass) || 1 > textEnd - pos) { step = Step.Backtrack; break; }
                        pos++;
                        if (!RunInClass(text, pos, 1, DigitClass)) { step = Step.Backtrack; break; }
                        // With max 1 this becomes \d{1,2}: one digit is already taken and
                        // ScanGreedy adds at most one more. For "12," it takes the 2 and pushes
                        // count 0, so code 8 retreats once to the 2 and retries Year without
                        // pushing another frame.
                        ScanGreedy(text, textEnd, ref pos, 1, DigitClass, track, ref trackPos, 8);
                        step = Step.Year;
                        break;
                    }

                    // ,\s\d{2,4}
                    case Step.Year: {
                        // Needs a comma, one whitespace and at least two characters left. The two
                        // required digits plus at most two from ScanGreedy give \d{2,4}, and code
                        // 9 gives back the extra digits.
                        if (pos >= textEnd || Lower(text[pos++]) != ',' || pos >= textEnd || !InClass(text[pos++], SpaceClass) || 2 > textEnd - pos) { step = Step.Backtrack; break; }
                        pos += 2;
                        if (!RunInClass(text, pos, 2, DigitClass)) { step = Step.Backtrack; break; }
                        ScanGreedy(text, textEnd, ref pos, 2, DigitClass, track, ref trackPos, 9);
                        step = Step.CommaGroup;
                        break;
                    }

                    // (?:,)?
                    case Step.CommaGroup: {
                        // Loop frame for the optional comma, the same shape as the day-name frame;
                        // codes 10 and 11 belong to it.
                        stack[--stackPos] = -1;
                        stack[--stackPos] = 0;
                        track[--trackPos] = 2;
                        step = Step.CommaLoop;
                        break;
                    }

                    case Step.Comma: {
                        if (pos >= textEnd || Lower(text[pos++]) != ',') { step = Step.Backtrack; break; }
                        step = Step.CommaLoop;
                        break;
                    }

                    case Step.CommaLoop: {
                        step = LoopOnce(track, ref trackPos, stack, ref stackPos, pos, 10, Step.Comma, Step.At);
                        break;
                    }

                    // \sat\s\d{1,2}
                    case Step.At: {
                        // Whitespace, "at" in any case, whitespace, then one or two hour digits
                        // handled as in Day; code 12 retreats the second hour digit.
                        if (pos >= textEnd || !InClass(text[pos++], SpaceClass) || !LiteralAt(text, pos, textEnd, "at")) { step = Step.Backtrack; break; }
                        pos += 2;
                        if (pos >= textEnd || !InClass(text[pos++], SpaceClass) || 1 > textEnd - pos) { step = Step.Backtrack; break; }
                        pos++;
                        if (!RunInClass(text, pos, 1, DigitClass)) { step = Step.Backtrack; break; }
                        ScanGreedy(text, textEnd, ref pos, 1, DigitClass, track, ref trackPos, 12);
                        step = Step.Minutes;
                        break;
                    }

                    // :\d{2}
                    case Step.Minutes: {
                        // Exactly two minute digits with no frame, then a loop frame for the
                        // optional meridiem group.
                        if (pos >= textEnd || Lower(text[pos++]) != ':' || 2 > textEnd - pos) { step = Step.Backtrack; break; }
                        pos += 2;
                        if (!RunInClass(text, pos, 2, DigitClass)) { step = Step.Backtrack; break; }
                        stack[--stackPos] = -1;
                        stack[--stackPos] = 0;
                        track[--trackPos] = 2;
                        step = Step.MeridiemLoop;
                        break;
                    }

                    // (?:\s(?:am|pm|AM|PM))?
                    case Step.MeridiemAm: {
                        // The whitespace is taken only once. The pos saved just after it lets
                        // codes 13, 14 and 15 retry the remaining alternatives from the same
                        // place.
                        if (pos >= textEnd || !InClass(text[pos++], SpaceClass)) { step = Step.Backtrack; break; }
                        track[--trackPos] = pos;
                        track[--trackPos] = 13;
                        // Because LiteralAt lowercases the text, this test already accepts "AM".
                        // MeridiemUpperAm and MeridiemUpperPm test the same lowercase literals
                        // again.
                        if (!LiteralAt(text, pos, textEnd, "am")) { step = Step.Backtrack; break; }
                        pos += 2;
                        step = Step.MeridiemLoop;
                        break;
                    }

                    case Step.MeridiemPm: {
                        track[--trackPos] = pos;
                        track[--trackPos] = 14;
                        if (!LiteralAt(text, pos, textEnd, "pm")) { step = Step.Backtrack; break; }
                        pos += 2;
                        step = Step.MeridiemLoop;
                        break;
                    }

                    case Step.MeridiemUpperAm: {
                        track[--trackPos] = pos;
                        track[--trackPos] = 15;
                        if (!LiteralAt(text, pos, textEnd, "am")) { step = Step.Backtrack; break; }
                        pos += 2;
                        step = Step.MeridiemLoop;
                        break;
                    }

                    case Step.MeridiemUpperPm: {
                        // Last alternative. No frame is pushed, so if it fails, unwinding goes to
                        // frames older than the meridiem group.
                        if (!LiteralAt(text, pos, textEnd, "pm")) { step = Step.Backtrack; break; }
                        pos += 2;
                        step = Step.MeridiemLoop;
                        break;
                    }

                    case Step.MeridiemLoop: {
                        // Codes 16 and 17 belong to this loop.
                        step = LoopOnce(track, ref trackPos, stack, ref stackPos, pos, 16, Step.MeridiemAm, Step.Name);
                        break;
                    }

                    // ,\s[\s\w]+
                    case Step.Name: {
                        // Comma, whitespace, then one or more name characters. The greedy scan can
                        // swallow text that later steps need, so code 18 gives it back one
                        // character at a time and retries the address group and " wrote" at each
                        // shorter length.
                        if (pos >= textEnd || Lower(text[pos++]) != ',' || pos >= textEnd || !InClass(text[pos++], SpaceClass) || 1 > textEnd - pos) { step = Step.Backtrack; break; }
                        pos++;
                        if (!RunInClass(text, pos, 1, SpaceWordClass)) { step = Step.Backtrack; break; }
                        ScanGreedy(text, textEnd, ref pos, int.MaxValue, SpaceWordClass, track, ref trackPos, 18);
                        step = Step.AddressGroup;
                        break;
                    }

                    // (?:\s(?:<|&lt;<a\shref="[\w:\./@]+">)[\w:\./@]+(?:>|</a>&gt;))?
                    case Step.AddressGroup: {
                        // Loop frame for the optional address group; codes 23 and 24 belong to it.
                        stack[--stackPos] = -1;
                        stack[--stackPos] = 0;
                        track[--trackPos] = 2;
                        step = Step.AddressLoop;
                        break;
                    }

                    case Step.AddressSpace: {
                        // After one whitespace, the saved pos lets code 19 try the "&lt;<a href"
                        // form at the same place when a bare '<' fails or its remainder does not
                        // match.
                        if (pos >= textEnd || !InClass(text[pos++], SpaceClass)) { step = Step.Backtrack; break; }
                        track[--trackPos] = pos;
                        track[--trackPos] = 19;
                        if (pos >= textEnd || Lower(text[pos++]) != '<') { step = Step.Backtrack; break; }
                        step = Step.Address;
                        break;
                    }

                    case Step.AnchorOpen: {
                        // HTML-escaped opening: "&lt;<a", one whitespace, href=" and then a run of
                        // address characters. Code 20 shortens the run until the closing ">" can
                        // be found.
                        if (!LiteralAt(text, pos, textEnd, "&lt;<a")) { step = Step.Backtrack; break; }
                        pos += 6;
                        if (pos >= textEnd || !InClass(text[pos++], SpaceClass) || !LiteralAt(text, pos, textEnd, "href=\"")) { step = Step.Backtrack; break; }
                        pos += 6;
                        if (1 > textEnd - pos) { step = Step.Backtrack; break; }
                        pos++;
                        if (!RunInClass(text, pos, 1, AddressClass)) { step = Step.Backtrack; break; }
                        ScanGreedy(text, textEnd, ref pos, int.MaxValue, AddressClass, track, ref trackPos, 20);
                        step = Step.AnchorClose;
                        break;
                    }

                    case Step.AnchorClose: {
                        if (!LiteralAt(text, pos, textEnd, "\">")) { step = Step.Backtrack; break; }
                        pos += 2;
                        step = Step.Address;
                        break;
                    }

                    case Step.Address: {
                        // Both opening forms join here. One address character is required and more
                        // are taken greedily; code 21 gives them back for AddressEnd.
                        if (1 > textEnd - pos) { step = Step.Backtrack; break; }
                        pos++;
                        if (!RunInClass(text, pos, 1, AddressClass)) { step = Step.Backtrack; break; }
                        ScanGreedy(text, textEnd, ref pos, int.MaxValue, AddressClass, track, ref trackPos, 21);
                        step = Step.AddressEnd;
                        break;
                    }

                    case Step.AddressEnd: {
                        // Saves pos so that code 22 can try "</a>&gt;" in place of '>'. Either
                        // closing is accepted after either opening.
                        track[--trackPos] = pos;
                        track[--trackPos] = 22;
                        if (pos >= textEnd || Lower(text[pos++]) != '>') { step = Step.Backtrack; break; }
                        step = Step.AddressLoop;
                        break;
                    }

                    case Step.AnchorEnd: {
                        if (!LiteralAt(text, pos, textEnd, "</a>&gt;")) { step = Step.Backtrack; break; }
                        pos += 8;
                        step = Step.AddressLoop;
                        break;
                    }

                    case Step.AddressLoop: {
                        // A completed or skipped address group continues to Wrote.
                        step = LoopOnce(track, ref trackPos, stack, ref stackPos, pos, 23, Step.AddressSpace, Step.Wrote);
                        break;
                    }

                    // \swrote
                    case Step.Wrote: {
                        // Final whitespace and "wrote" in any case. No frame is pushed, so the
                        // match ends right after the word.
                        if (pos >= textEnd || !InClass(text[pos++], SpaceClass) || !LiteralAt(text, pos, textEnd, "wrote")) { step = Step.Backtrack; break; }
                        pos += 5;
                        // Pops the start saved at Start, so group 0 runs from there to pos.
                        int matchStart = stack[stackPos++];
                        Capture(0, matchStart, pos);
                        // If unwinding ever reaches this code 25 frame, the start goes back on the
                        // stack and the capture is undone.
                        track[--trackPos] = matchStart;
                        track[--trackPos] = 25;
                        runtextpos = pos;
                        return;
                    }

                    case Step.Backtrack: {
                        // EnsureStorage may replace runtrack and runstack. The positions are
                        // therefore written back first, and both arrays and positions are read
                        // again afterwards.
                        runtrackpos = trackPos;
                        runstackpos = stackPos;
                        EnsureStorage();
                        trackPos = runtrackpos;
                        stackPos = runstackpos;
                        track = runtrack;
                        stack = runstack;
                        // Pops the newest code. After each case, Go either resumes at the step
                        // that case chose or, with step still Backtrack, pops the next code.
                        switch (track[trackPos++]) {
                            case 1:
                                stackPos++;
                                break;
                            case 2:
                                stackPos += 2;
                                break;
                            // All greedy codes (3, 7, 8, 9, 12, 18, 20, 21) share one form:
                            // RetreatGreedy gives back one character and control resumes at the
                            // step that follows the scan.
                            case 3:
                                RetreatGreedy(track, ref trackPos, ref pos, 3);
                                step = Step.DayComma;
                                break;
                            case 4:
                                // Loop-entry codes 4, 10, 16 and 23 are reached when an optional
                                // body failed. RetreatLoop then restores pos to where the body
                                // began, and matching continues after the group as if it matched
                                // zero times.
                                if (RetreatLoop(track, ref trackPos, stack, ref stackPos, ref pos)) {
                                    step = Step.Month;
                                }
                                break;
                            // Codes 5, 11, 17 and 24 are the enterCode+1 frames LoopOnce pushes
                            // when storage is short. Reaching them here, after EnsureStorage,
                            // enters the loop body.
                            case 5:
                                step = Step.DayName;
                                break;
                            case 6: {
                                // Code 6 puts a loop's saved counter and start back on the stack,
                                // so older frames find the loop state as they left it.
                                int value = track[trackPos++];
                                stack[--stackPos] = track[trackPos++];
                                stack[--stackPos] = value;
                                break;
                            }
                            case 7:
                                RetreatGreedy(track, ref trackPos, ref pos, 7);
                                step = Step.Day;
                                break;
                            case 8:
                                RetreatGreedy(track, ref trackPos, ref pos, 8);
                                step = Step.Year;
                                break;
                            case 9:
                                RetreatGreedy(track, ref trackPos, ref pos, 9);
                                step = Step.CommaGroup;
                                break;
                            case 10:
                                if (RetreatLoop(track, ref trackPos, stack, ref stackPos, ref pos)) {
                                    step = Step.At;
                                }
                                break;
                            case 11:
                                step = Step.Comma;
                                break;
                            case 12:
                                RetreatGreedy(track, ref trackPos, ref pos, 12);
                                step = Step.Minutes;
                                break;
                            case 13:
                                // Codes 13 to 15 try the meridiem alternatives in order, each from
                                // the pos saved after the whitespace.
                                pos = track[trackPos++];
                                step = Step.MeridiemPm;
                                break;
                            case 14:
                                pos = track[trackPos++];
                                step = Step.MeridiemUpperAm;
                                break;
                            case 15:
                                pos = track[trackPos++];
                                step = Step.MeridiemUpperPm;
                                break;
                            case 16:
                                if (RetreatLoop(track, ref trackPos, stack, ref stackPos, ref pos)) {
                                    step = Step.Name;
                                }
                                break;
                            case 17:
                                step = Step.MeridiemAm;
                                break;
                            case 18:
                                RetreatGreedy(track, ref trackPos, ref pos, 18);
                                step = Step.AddressGroup;
                                break;
                            case 19:
                                pos = track[trackPos++];
                                step = Step.AnchorOpen;
                                break;
                            case 20:
                                RetreatGreedy(track, ref trackPos, ref pos, 20);
                                step = Step.AnchorClose;
                                break;
                            case 21:
                                RetreatGreedy(track, ref trackPos, ref pos, 21);
                                step = Step.AddressEnd;
                                break;
                            case 22:
                                pos = track[trackPos++];
                                step = Step.AnchorEnd;
                                break;
                            case 23:
                                if (RetreatLoop(track, ref trackPos, stack, ref stackPos, ref pos)) {
                                    step = Step.Wrote;
                                }
                                break;
                            case 24:
                                step = Step.AddressSpace;
                                break;
                            case 25:
                                // Undoes a finished match: the start returns to the stack and
                                // Uncapture drops group 0.
                                stack[--stackPos] = track[trackPos++];
                                Uncapture();
                                break;
                            default:
                                // Only code 0, from Start, lands here; the attempt ends with no
                                // capture.
                                pos = track[trackPos++];
                                runtextpos = pos;
                                return;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Lowercasing follows the current thread culture, so set membership for some letters can
        /// depend on that culture.
        /// </summary>
        private static char Lower(char ch) {
            return Char.ToLower(ch, CultureInfo.CurrentCulture);
        }

        private static bool InClass(char ch, string set) {
            // Every set test lowercases first, which carries out RegexOptions.IgnoreCase.
            return RegexRunner.CharInClass(Lower(ch), set);
        }

        /// <summary>
        /// Checks the length characters just before end, text[end-length] through text[end-1].
        /// Callers advance pos first and pass it as end; for example, Year adds 2 and then checks
        /// both digits. Callers must have checked beforehand that these indices are in range.
        /// </summary>
        private static bool RunInClass(string text, int end, int length, string set) {
            for (int i = length; i > 0; i--) {
                if (!InClass(text[end - i], set)) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Bounds-checked, case-insensitive test at pos that does not move pos, so callers add
        /// literal.Length themselves. The literal must already be lowercase, or it can never match.
        /// </summary>
        private static bool LiteralAt(string text, int pos, int textEnd, string literal) {
            if (literal.Length > textEnd - pos) {
                return false;
            }
            for (int i = 0; i < literal.Length; i++) {
                if (Lower(text[pos + i]) != literal[i]) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Takes up to max more characters of set from pos, stopping at the first miss or at
        /// textEnd. If it took n of at least 1, it pushes n-1, pos-1 and code so that Backtrack can
        /// give them back one by one. Example: with limit 3, two hits then a miss leave count 1, so
        /// n = 3-1 = 2 and the frame holds 1 and pos-1.
        /// </summary>
        private static void ScanGreedy(string text, int textEnd, ref int pos, int max, string set, int[] track, ref int trackPos, int code) {
            int limit = Math.Min(textEnd - pos, max);
            // count runs down from limit. After a miss it holds limit minus the number taken;
            // after a full run it ends at 0.
            int count = limit + 1;
            while (--count > 0) {
                if (!InClass(text[pos++], set)) {
                    // Undoes the advance over the failing character, so pos rests on it.
                    pos--;
                    break;
                }
            }
            if (limit > count) {
                track[--trackPos] = limit - count - 1;
                track[--trackPos] = pos - 1;
                track[--trackPos] = code;
            }
        }

        /// <summary>
        /// Resumes with one fewer greedy character. pos drops to the saved value, and if characters
        /// are still left to give back, a new frame is pushed one position earlier with a count
        /// lowered by one.
        /// </summary>
        private static void RetreatGreedy(int[] track, ref int trackPos, ref int pos, int code) {
            pos = track[trackPos++];
            int count = track[trackPos++];
            if (count > 0) {
                track[--trackPos] = count - 1;
                track[--trackPos] = pos - 1;
                track[--trackPos] = code;
            }
        }

        /// <summary>
        /// Visited before and after the body of a ? group, with the counter on top of the stack and
        /// the start below it. With counter 0 and a start different from pos, it records pos and
        /// counter 1 and enters body. Otherwise the group is done: the counter is saved under code
        /// 6 and control goes to next.
        /// </summary>
        private static Step LoopOnce(int[] track, ref int trackPos, int[] stack, ref int stackPos, int pos, int enterCode, Step body, Step next) {
            int count = stack[stackPos++];
            int start = stack[stackPos++];
            track[--trackPos] = start;
            if ((start != pos || count < 0) && count < 1) {
                stack[--stackPos] = pos;
                stack[--stackPos] = count + 1;
                track[--trackPos] = enterCode;
                // If both arrays have room above fixed margins, the body runs at once. Otherwise
                // the extra enterCode+1 frame routes control through Backtrack, where
                // EnsureStorage grows the arrays before that code sends control to body.
                if (trackPos > 132 && stackPos > 99) {
                    return body;
                }
                track[--trackPos] = enterCode + 1;
                return Step.Backtrack;
            }
            track[--trackPos] = count;
            track[--trackPos] = 6;
            return next;
        }

        /// <summary>
        /// Runs when backtracking reaches a loop's enterCode after its body failed. With counter 1,
        /// it lowers the counter to 0, restores pos to where the body began, saves the counter
        /// under code 6 and returns true. Otherwise it writes the saved start back from the track
        /// and returns false, so unwinding continues.
        /// </summary>
        private static bool RetreatLoop(int[] track, ref int trackPos, int[] stack, ref int stackPos, ref int pos) {
            int count = stack[stackPos++] - 1;
            if (count >= 0) {
                pos = stack[stackPos++];
                track[--trackPos] = count;
                track[--trackPos] = 6;
                return true;
            }
            stack[stackPos] = track[trackPos++];
            stack[--stackPos] = count;
            return false;
        }


        /// <summary>
        /// Looks for the next "on", in any case, starting at runtextpos. pos stays one past the
        /// candidate start and is tested for the 'n' first. A character that is neither 'n' nor 'o'
        /// skips two, because no "on" can start at pos-1 or at pos. Example: for "xxOn" from 0, it
        /// checks index 1, jumps to 3, finds 'n' after 'O' and sets runtextpos to 2.
        /// </summary>
        protected override bool FindFirstChar() {
            string text = runtext;
            int textEnd = runtextend;
            int pos = runtextpos + 1;

            while (pos < textEnd) {
                char ch = Lower(text[pos]);
                if (ch == 'n') {
                    if (Lower(text[pos - 1]) == 'o') {
                        runtextpos = pos - 1;
                        return true;
                    }
                    pos += 1;
                } else if (ch == 'o') {
                    pos += 1;
                } else {
                    pos += 2;
                }
            }
            // No candidate remains: runtextpos moves to the end and false is returned.
            runtextpos = runtextend;
            return false;
        }


        protected override void InitTrackCount() {
            // Sets the track count the base RegexRunner reads when sizing runtrack.
            runtrackcount = 33;
        }
    }

}
