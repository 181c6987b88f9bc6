/*
 * Provides case-insensitive regular expressions built as Regex subclasses. Each one fills the
 * protected pattern, options, factory and capture-count fields in its constructor. The Regex
 * machinery then asks the factory for a runner whenever it needs one. QuoteEmail02 gets the
 * interpreter runner. QuoteEmail03 and QuoteEmail04 get hand-written runners: FindFirstChar moves
 * runtextpos to a possible start, and Go then tries a match from there. Go uses the base class's
 * runtrack and runstack arrays for backtracking, and reports success by recording group 0 with
 * Capture.
 */
namespace CommunityServer.RegexLibrary 
{
	using System;
	using System.Globalization;
	using System.Text.RegularExpressions;

	// Matches with QuoteEmail02's own pattern and options through the interpreter.
	sealed class QuoteEmail02Runner86 : InterpretedRegexRunner {
	}

	/// <summary>
	/// Each call returns a new runner, so runners never share matching state.
	/// </summary>
	sealed class QuoteEmail02Factory86 : RegexRunnerFactory {
		protected override RegexRunner CreateInstance() 
		{
			return new QuoteEmail02Runner86();
		}
	}

	/// <summary>
	/// Sets the base class's protected fields directly, then calls InitializeReferences last, after
	/// every field is assigned.
	/// </summary>
	public class QuoteEmail02 : Regex 
	{
		public QuoteEmail02 () {
			// The quotes and angle brackets may be raw or written as &quot;, &lt; and &gt;, and
			// the address may sit inside an <a href> link. For example, "On Mon, 1/2/03 9:05 PM,
			// Some Sender wrote" matches. The weekday, time, AM/PM, comma, quotes and address are
			// all optional, but a date and the word "wrote" are required.
			pattern = "(?:---\\s)?On(?:\\s\\w+,)?\\s\\d{1,4}[-/]\\d{1,2}[-/]\\d{1,4}(?:\\s\\d{1,2}:\\d{2}(?:\\s(?:am|pm|AM|PM))?)?(?:,)?\\s(?:\"|&quot;)?[\\s\\w]+(?:\"|&quot;)?(?:\\s(?:<|&lt;|&lt;<a\\shref=\"[\\w:\\./@]+\">)[\\w:\\./@]+(?:>|&gt;|</a>&gt;))?\\swrote";
			roptions = RegexOptions.IgnoreCase | RegexOptions.Multiline;
			factory = new QuoteEmail02Factory86();
			// Every group in the pattern is non-capturing, so only group 0, the whole match, is
			// stored.
			capsize = 1;
			InitializeReferences();
		}
	}
	sealed class QuoteEmail03Runner87 : RegexRunner {
		/// <summary>
		/// These are the states of the switch loop in Go. Backtrack has no case of its own and is
		/// handled by the default branch.
		/// </summary>
		private const int LeadingDashes = 0;
		private const int LeadingLoopTop = 1;
		private const int MatchText = 2;
		private const int TrailingDashes = 3;
		private const int TrailingLoopTop = 4;
		private const int CaptureMatch = 5;
		private const int Done = 6;
		private const int Backtrack = 7;

		/// <summary>
		/// Tries one match of the QuoteEmail03 pattern starting at runtextpos. The two optional
		/// dash runs are loops with at most one iteration. Each loop keeps its iteration count and
		/// last start position on the stack. Every step that can be undone pushes its data and then
		/// a numeric code onto the track; the Backtrack branch pops the codes and undoes the steps
		/// in reverse order.
		/// </summary>
		protected override void Go() {
			int pos = runtextpos;
			string text = runtext;
			int end = runtextend;
			int[] trackArray = runtrack;
            int trackPosition = runtrackpos;
            int[] stackArray = runstack;
            int stackPosition = runstackpos;
			int count = 0;
			int remaining = 0;
			int savedpos = 0;
			int cap = 0;

            // The bottom track entries are the start position and code 0. Popping them ends the
            // attempt without a capture. The stack then gets the start position, which
            // CaptureMatch later pops as the beginning of group 0, and code 1 undoes that push.
            trackArray[--trackPosition] = pos;
            trackArray[--trackPosition] = 0;
            stackArray[--stackPosition] = pos;
            trackArray[--trackPosition] = 1;
            // This is the loop frame for the leading optional group: a saved position of -1 and a
            // count of 0. Code 2 drops it again on backtrack.
            stackArray[--stackPosition] = -1;
            stackArray[--stackPosition] = 0;
            trackArray[--trackPosition] = 2;
			int state = LeadingLoopTop;

			while (true) {
				switch (state) {
					case LeadingDashes:
						// Needs at least two dashes, because -{2,} has a minimum of two. Fewer
						// than two sends the attempt to Backtrack, which can then take the path
						// that skips the group.
						if ((2 > end - pos)
							|| (Char.ToLower(text[pos], CultureInfo.CurrentCulture) != '-')
							|| (Char.ToLower(text[pos + 1], CultureInfo.CurrentCulture) != '-')) {
							state = Backtrack;
							break;
						}
						pos += 2;
						remaining = end - pos;
						// The count starts at remaining + 1 and is decremented before each test,
						// so the loop reads at most the remaining characters. Afterwards,
						// remaining - count is the number of extra dashes consumed. For example,
						// with "----O" and pos just past the first two dashes, remaining is 3, two
						// more dashes are eaten, and count stops at 1.
						count = remaining + 1;
						while (--count > 0) {
							if (Char.ToLower(text[pos++], CultureInfo.CurrentCulture) != '-') {
								pos--;
								break;
							}
						}
						// If any extra dash was taken, this records how many more can be given
						// back (consumed - 1) and the position after giving one back. Code 3 can
						// then shorten the run one dash at a time.
						if (remaining > count) {
							trackArray[--trackPosition] = remaining - count - 1;
							trackArray[--trackPosition] = pos - 1;
							trackArray[--trackPosition] = 3;
						}
						state = LeadingLoopTop;
						break;

					case LeadingLoopTop:
						// Pops the loop frame and keeps the saved position on the track, so code 4
						// or code 6 can put the frame back.
						count = stackArray[stackPosition++];
						savedpos = stackArray[stackPosition++];
						trackArray[--trackPosition] = savedpos;
						// An iteration is entered only if the last one moved pos, or if none has
						// run yet (count is -1 only in the frame made at the start). Only count 0
						// goes on to try dashes, because the group is optional and runs at most
						// once.
						if ((savedpos != pos) || (count < 0)) {
							if (count < 1) {
								stackArray[--stackPosition] = pos;
								stackArray[--stackPosition] = count + 1;
								trackArray[--trackPosition] = 4;
								// Dashes are tried directly only while both positions are above
								// these limits. Otherwise code 5 is pushed and Backtrack runs
								// EnsureStorage first; code 5 then resumes at LeadingDashes.
								if ((trackPosition > 44) && (stackPosition > 33)) {
									state = LeadingDashes;
									break;
								}
								trackArray[--trackPosition] = 5;
								state = Backtrack;
								break;
							}
						}
						// This is the exit path: it leaves the loop and goes on to the literal
						// text. Code 6 restores the popped frame if this is undone.
						trackArray[--trackPosition] = count;
						trackArray[--trackPosition] = 6;
						state = MatchText;
						break;

					case MatchText:
						// Match "original"
						if ((8 > end - pos)
							|| (Char.ToLower(text[pos], CultureInfo.CurrentCulture) != 'o')
							|| (Char.ToLower(text[pos + 1], CultureInfo.CurrentCulture) != 'r')
							|| (Char.ToLower(text[pos + 2], CultureInfo.CurrentCulture) != 'i')
							|| (Char.ToLower(text[pos + 3], CultureInfo.CurrentCulture) != 'g')
							|| (Char.ToLower(text[pos + 4], CultureInfo.CurrentCulture) != 'i')
							|| (Char.ToLower(text[pos + 5], CultureInfo.CurrentCulture) != 'n')
							|| (Char.ToLower(text[pos + 6], CultureInfo.CurrentCulture) != 'a')
							|| (Char.ToLower(text[pos + 7], CultureInfo.CurrentCulture) != 'l')) {
							state = Backtrack;
							break;
						}
						pos += 8;
						// Match whitespace followed by "message"
						if ((pos >= end)
							|| (!CharInClass(Char.ToLower(text[pos++], CultureInfo.CurrentCulture), "\0\0\u0001d"))
							|| (7 > end - pos)
							|| (Char.ToLower(text[pos], CultureInfo.CurrentCulture) != 'm')
							|| (Char.ToLower(text[pos + 1], CultureInfo.CurrentCulture) != 'e')
							|| (Char.ToLower(text[pos + 2], CultureInfo.CurrentCulture) != 's')
							|| (Char.ToLower(text[pos + 3], CultureInfo.CurrentCulture) != 's')
							|| (Char.ToLower(text[pos + 4], CultureInfo.CurrentCulture) != 'a')
							|| (Char.ToLower(text[pos + 5], CultureInfo.CurrentCulture) != 'g')
							|| (Char.ToLower(text[pos + 6], CultureInfo.CurrentCulture) != 'e')) {
							state = Backtrack;
							break;
						}
						pos += 7;
						// The trailing group gets a fresh loop frame like the leading one. The
						// leading frame has already been consumed at loop top.
						stackArray[--stackPosition] = -1;
						stackArray[--stackPosition] = 0;
						trackArray[--trackPosition] = 2;
						state = TrailingLoopTop;
						break;

					case TrailingDashes:
						if ((2 > end - pos)
							|| (Char.ToLower(text[pos], CultureInfo.CurrentCulture) != '-')
							|| (Char.ToLower(text[pos + 1], CultureInfo.CurrentCulture) != '-')) {
							state = Backtrack;
							break;
						}
						pos += 2;
						remaining = end - pos;
						count = remaining + 1;
						while (--count > 0) {
							if (Char.ToLower(text[pos++], CultureInfo.CurrentCulture) != '-') {
								pos--;
								break;
							}
						}
						// Same give-back record as for the leading run, but with code 7, so
						// backtracking resumes at TrailingLoopTop.
						if (remaining > count) {
							trackArray[--trackPosition] = remaining - count - 1;
							trackArray[--trackPosition] = pos - 1;
							trackArray[--trackPosition] = 7;
						}
						state = TrailingLoopTop;
						break;

					case TrailingLoopTop:
						count = stackArray[stackPosition++];
						savedpos = stackArray[stackPosition++];
						trackArray[--trackPosition] = savedpos;
						// This follows the same rules as LeadingLoopTop. Codes 8 and 9 stand in
						// for 4 and 5, and the exit goes to CaptureMatch.
						if ((savedpos != pos) || (count < 0)) {
							if (count < 1) {
								stackArray[--stackPosition] = pos;
								stackArray[--stackPosition] = count + 1;
								trackArray[--trackPosition] = 8;
								if ((trackPosition > 44) && (stackPosition > 33)) {
									state = TrailingDashes;
									break;
								}
								trackArray[--trackPosition] = 9;
								state = Backtrack;
								break;
							}
						}
						trackArray[--trackPosition] = count;
						trackArray[--trackPosition] = 6;
						state = CaptureMatch;
						break;

					case CaptureMatch:
						// Pops the start position pushed at the beginning of Go and records group
						// 0 from there to pos. Code 10 undoes the capture.
						cap = stackArray[stackPosition++];
						Capture(0, cap, pos);
						trackArray[--trackPosition] = cap;
						trackArray[--trackPosition] = 10;
						state = Done;
						break;

					case Done:
						// When a capture was made, pos is the end of the match. On the failure
						// path it is the original start.
						runtextpos = pos;
						return;

					default:
						// EnsureStorage may replace the track and stack arrays, so the fields are
						// synced before the call and the locals are reloaded after it.
						runtrackpos = trackPosition;
						runstackpos = stackPosition;
						EnsureStorage();
						trackPosition = runtrackpos;
						stackPosition = runstackpos;
						trackArray = runtrack;
						stackArray = runstack;
						// Each case undoes one recorded step. Cases that set a state resume
						// forward matching; the others break and pop the next code.
						switch (trackArray[trackPosition++]) {
							case 1:
								stackPosition++;
								break;
							case 2:
								stackPosition += 2;
								break;
							case 3:
								// Gives back one dash. With "----O" the first retry resumes at pos
								// - 1 with one dash returned, and a smaller record is pushed only
								// if more dashes can still be returned.
								pos = trackArray[trackPosition++];
								count = trackArray[trackPosition++];
								if (count > 0) {
									trackArray[--trackPosition] = count - 1;
									trackArray[--trackPosition] = pos - 1;
									trackArray[--trackPosition] = 3;
								}
								state = LeadingLoopTop;
								break;
							case 4:
								// The stack top holds the incremented count from the loop top. If
								// it is 1, the attempted iteration is dropped, pos returns to
								// where it began, and matching continues with the group skipped.
								if ((count = stackArray[stackPosition++] - 1) >= 0) {
									pos = stackArray[stackPosition++];
									trackArray[--trackPosition] = count;
									trackArray[--trackPosition] = 6;
									state = MatchText;
									break;
								}
								// Puts the saved position and count back as the frame that existed
								// before the loop top, then keeps backtracking.
								stackArray[stackPosition] = trackArray[trackPosition++];
								stackArray[--stackPosition] = count;
								break;
							case 5:
								state = LeadingDashes;
								break;
							case 6:
								// Undoes the exit path of a loop top by pushing its frame back
								// onto the stack.
								count = trackArray[trackPosition++];
								stackArray[--stackPosition] = trackArray[trackPosition++];
								stackArray[--stackPosition] = count;
								break;
							case 7:
								pos = trackArray[trackPosition++];
								count = trackArray[trackPosition++];
								if (count > 0) {
									trackArray[--trackPosition] = count - 1;
									trackArray[--trackPosition] = pos - 1;
									trackArray[--trackPosition] = 7;
								}
								state = TrailingLoopTop;
								break;
							case 8:
								if ((count = stackArray[stackPosition++] - 1) >= 0) {
									pos = stackArray[stackPosition++];
									trackArray[--trackPosition] = count;
									trackArray[--trackPosition] = 6;
									state = CaptureMatch;
									break;
								}
								stackArray[stackPosition] = trackArray[trackPosition++];
								stackArray[--stackPosition] = count;
								break;
							case 9:
								state = TrailingDashes;
								break;
							case 10:
								stackArray[--stackPosition] = trackArray[trackPosition++];
								Uncapture();
								break;
							default:
								// Code 0 restores the start position and leaves without a capture,
								// which ends this attempt unmatched.
								pos = trackArray[trackPosition++];
								state = Done;
								break;
						}
						break;
				}
			}
		}
			
		/// <summary>
		/// Moves runtextpos to the first character whose lowercased form is in the class and
		/// returns true. If no character qualifies, runtextpos is left at runtextend and false is
		/// returned. An empty range returns false and leaves runtextpos as it was.
		/// </summary>
		protected override bool FindFirstChar() {
			int pos = runtextpos;
			string text = runtext;
			int end = runtextend - pos;
				
			if (end > 0) {
				bool found = false;
				do {
					end--;
					if (CharInClass(Char.ToLower(text[pos++], CultureInfo.CurrentCulture), "\0\u0004\0-.op")) {
						// Undoes the post-increment so that runtextpos points at the matching
						// character itself.
						pos--;
						found = true;
						break;
					}
				}
				while (end > 0);
				runtextpos = pos;
				return found;
			}
			else return false;
		}

		/// <summary>
		/// Sets the base class's runtrackcount to 11 for this runner.
		/// </summary>
		protected override void InitTrackCount() {
            runtrackcount = 11;
            }
        }

	/// <summary>
	/// Each call returns a new QuoteEmail03 runner, so runners never share matching state.
	/// </summary>
	sealed class QuoteEmail03Factory87 : RegexRunnerFactory {
		protected override RegexRunner CreateInstance() 
		{
			return new QuoteEmail03Runner87();
		}
	}

	public class QuoteEmail03 : Regex 
	{
		public QuoteEmail03 () {
			// "-----Original Message-----" and "original message" both match. In "-Original
			// Message" a single dash is not enough for the group, so that attempt fails, and the
			// match starts at the "O".
			pattern = "(?:-{2,})?Original\\sMessage(?:-{2,})?";
			roptions = RegexOptions.IgnoreCase | RegexOptions.Multiline;
			factory = new QuoteEmail03Factory87();
			capsize = 1;
			InitializeReferences();
		}
	}
	/// <summary>
	/// Only three states are needed, because the pattern has a single loop (\s*) and no optional
	/// groups.
	/// </summary>
	sealed class QuoteEmail04Runner88 : RegexRunner {
		private const int MatchBody = 0;
		private const int Done = 1;
		private const int Backtrack = 2;

		/// <summary>
		/// Matches the QuoteEmail04 pattern from runtextpos with straight-line literal checks. The
		/// only backtracking point is the whitespace run after the first "&lt;div&gt;", which is
		/// given back one character at a time.
		/// </summary>
		protected override void Go() {
			int pos = runtextpos;
			string text = runtext;
			int[] trackArray = runtrack;
            int trackPosition = runtrackpos;
            int[] stackArray = runstack;
            int stackPosition = runstackpos;
			int count = 0;
			int remaining = 0;
			int cap = 0;
			int state;

            // These are the same bottom entries as in the QuoteEmail03 runner: code 0 ends the
            // attempt, and the stacked start position becomes the start of group 0.
            trackArray[--trackPosition] = pos;
            trackArray[--trackPosition] = 0;
            stackArray[--stackPosition] = pos;
            trackArray[--trackPosition] = 1;
            // Match "<div>"
            if ((5 > runtextend - pos)
                || (Char.ToLower(text[pos], CultureInfo.CurrentCulture) != '<')
                || (Char.ToLower(text[pos + 1], CultureInfo.CurrentCulture) != 'd')
                || (Char.ToLower(text[pos + 2], CultureInfo.CurrentCulture) != 'i')
                || (Char.ToLower(text[pos + 3], CultureInfo.CurrentCulture) != 'v')
                || (Char.ToLower(text[pos + 4], CultureInfo.CurrentCulture) != '>')){

                // With only codes 1 and 0 on the track, this failure pops the start position and
                // ends the attempt unmatched.
                state = Backtrack;
				}
			else {
				pos += 5;
				remaining = runtextend - pos;
				// This is the greedy \s* run, counted the same way as the dash runs above. For
				// example, with "<div>\r\n<div", remaining starts as the length after "<div>", two
				// characters are eaten, and remaining > count holds, so a code 2 record is pushed.
				count = remaining + 1;
				while (--count > 0) {
					if (!CharInClass(Char.ToLower(text[pos++], CultureInfo.CurrentCulture), "\0\0\u0001d")) {
						pos--;
						break;
					}
				}
				if (remaining > count) {
					trackArray[--trackPosition] = remaining - count - 1;
					trackArray[--trackPosition] = pos - 1;
					trackArray[--trackPosition] = 2;
				}
				// MatchBody checks everything from the second "<div" up to the final ">". Code 2
				// re-enters it after one whitespace character has been given back.
				state = MatchBody;
			}

			while (true) {
				switch (state) {
					case MatchBody:
            // Match "<div"
            if ((4 > runtextend - pos)
                || (Char.ToLower(text[pos], CultureInfo.CurrentCulture) != '<')
                || (Char.ToLower(text[pos + 1], CultureInfo.CurrentCulture) != 'd')
                || (Char.ToLower(text[pos + 2], CultureInfo.CurrentCulture) != 'i')
                || (Char.ToLower(text[pos + 3], CultureInfo.CurrentCulture) != 'v')){

                state = Backtrack;
                break;
				}

            // Each \s in the style value matches exactly one character, so "<div  style=" with two
            // spaces fails here.
            pos += 4;
            if (((pos >= runtextend)
                || (!CharInClass(Char.ToLower(text[pos++], CultureInfo.CurrentCulture), "\0\0\u0001d"))) 
                || (6 > runtextend - pos)
                || (Char.ToLower(text[pos], CultureInfo.CurrentCulture) != 's')
                || (Char.ToLower(text[pos + 1], CultureInfo.CurrentCulture) != 't')
                || (Char.ToLower(text[pos + 2], CultureInfo.CurrentCulture) != 'y')
                || (Char.ToLower(text[pos + 3], CultureInfo.CurrentCulture) != 'l')
                || (Char.ToLower(text[pos + 4], CultureInfo.CurrentCulture) != 'e')
                || (Char.ToLower(text[pos + 5], CultureInfo.CurrentCulture) != '=')){

                state = Backtrack;
                break;
				}

            // The opening quote is checked on its own. It need not be the same character as the
            // closing quote checked near the end.
            pos += 6;
            if (((pos >= runtextend)
                || (!CharInClass(Char.ToLower(text[pos++], CultureInfo.CurrentCulture), "\0\u0004\0\"#'("))) 
                || (28 > runtextend - pos)
                || (Char.ToLower(text[pos], CultureInfo.CurrentCulture) != 'b')
                || (Char.ToLower(text[pos + 1], CultureInfo.CurrentCulture) != 'o')
                || (Char.ToLower(text[pos + 2], CultureInfo.CurrentCulture) != 'r')
                || (Char.ToLower(text[pos + 3], CultureInfo.CurrentCulture) != 'd')
                || (Char.ToLower(text[pos + 4], CultureInfo.CurrentCulture) != 'e')
                || (Char.ToLower(text[pos + 5], CultureInfo.CurrentCulture) != 'r')
                || (Char.ToLower(text[pos + 6], CultureInfo.CurrentCulture) != ':')
                || (Char.ToLower(text[pos + 7], CultureInfo.CurrentCulture) != 'n')
                || (Char.ToLower(text[pos + 8], CultureInfo.CurrentCulture) != 'o')
                || (Char.ToLower(text[pos + 9], CultureInfo.CurrentCulture) != 'n')
                || (Char.ToLower(text[pos + 10], CultureInfo.CurrentCulture) != 'e')
                || (Char.ToLower(text[pos + 11], CultureInfo.CurrentCulture) != ';')
                || (Char.ToLower(text[pos + 12], CultureInfo.CurrentCulture) != 'b')
                || (Char.ToLower(text[pos + 13], CultureInfo.CurrentCulture) != 'o')
                || (Char.ToLower(text[pos + 14], CultureInfo.CurrentCulture) != 'r')
                || (Char.ToLower(text[pos + 15], CultureInfo.CurrentCulture) != 'd')
                || (Char.ToLower(text[pos + 16], CultureInfo.CurrentCulture) != 'e')
                || (Char.ToLower(text[pos + 17], CultureInfo.CurrentCulture) != 'r')
                || (Char.ToLower(text[pos + 18], CultureInfo.CurrentCulture) != '-')
                || (Char.ToLower(text[pos + 19], CultureInfo.CurrentCulture) != 't')
                || (Char.ToLower(text[pos + 20], CultureInfo.CurrentCulture) != 'o')
                || (Char.ToLower(text[pos + 21], CultureInfo.CurrentCulture) != 'p')
                || (Char.ToLower(text[pos + 22], CultureInfo.CurrentCulture) != ':')
                || (Char.ToLower(text[pos + 23], CultureInfo.CurrentCulture) != 's')
                || (Char.ToLower(text[pos + 24], CultureInfo.CurrentCulture) != 'o')
                || (Char.ToLower(text[pos + 25], CultureInfo.CurrentCulture) != 'l')
                || (Char.ToLower(text[pos + 26], CultureInfo.CurrentCulture) != 'i')
                || (Char.ToLower(text[pos + 27], CultureInfo.CurrentCulture) != 'd')){

                state = Backtrack;
                break;
				}

            // The lowercased text is compared to "#b5c4df", so IgnoreCase lets "#B5C4DF" match.
            pos += 28;
            if (((pos >= runtextend)
                || (!CharInClass(Char.ToLower(text[pos++], CultureInfo.CurrentCulture), "\0\0\u0001d"))) 
                || (7 > runtextend - pos)
                || (Char.ToLower(text[pos], CultureInfo.CurrentCulture) != '#')
                || (Char.ToLower(text[pos + 1], CultureInfo.CurrentCulture) != 'b')
                || (Char.ToLower(text[pos + 2], CultureInfo.CurrentCulture) != '5')
                || (Char.ToLower(text[pos + 3], CultureInfo.CurrentCulture) != 'c')
                || (Char.ToLower(text[pos + 4], CultureInfo.CurrentCulture) != '4')
                || (Char.ToLower(text[pos + 5], CultureInfo.CurrentCulture) != 'd')
                || (Char.ToLower(text[pos + 6], CultureInfo.CurrentCulture) != 'f')){

                state = Backtrack;
                break;
				}

            pos += 7;
            if (((pos >= runtextend)
                || (!CharInClass(Char.ToLower(text[pos++], CultureInfo.CurrentCulture), "\0\0\u0001d"))) 
                || (19 > runtextend - pos)
                || (Char.ToLower(text[pos], CultureInfo.CurrentCulture) != '1')
                || (Char.ToLower(text[pos + 1], CultureInfo.CurrentCulture) != '.')
                || (Char.ToLower(text[pos + 2], CultureInfo.CurrentCulture) != '0')
                || (Char.ToLower(text[pos + 3], CultureInfo.CurrentCulture) != 'p')
                || (Char.ToLower(text[pos + 4], CultureInfo.CurrentCulture) != 't')
                || (Char.ToLower(text[pos + 5], CultureInfo.CurrentCulture) != ';')
                || (Char.ToLower(text[pos + 6], CultureInfo.CurrentCulture) != 'p')
                || (Char.ToLower(text[pos + 7], CultureInfo.CurrentCulture) != 'a')
                || (Char.ToLower(text[pos + 8], CultureInfo.CurrentCulture) != 'd')
                || (Char.ToLower(text[pos + 9], CultureInfo.CurrentCulture) != 'd')
                || (Char.ToLower(text[pos + 10], CultureInfo.CurrentCulture) != 'i')
                || (Char.ToLower(text[pos + 11], CultureInfo.CurrentCulture) != 'n')
                || (Char.ToLower(text[pos + 12], CultureInfo.CurrentCulture) != 'g')
                || (Char.ToLower(text[pos + 13], CultureInfo.CurrentCulture) != ':')
                || (Char.ToLower(text[pos + 14], CultureInfo.CurrentCulture) != '3')
                || (Char.ToLower(text[pos + 15], CultureInfo.CurrentCulture) != '.')
                || (Char.ToLower(text[pos + 16], CultureInfo.CurrentCulture) != '0')
                || (Char.ToLower(text[pos + 17], CultureInfo.CurrentCulture) != 'p')
                || (Char.ToLower(text[pos + 18], CultureInfo.CurrentCulture) != 't')){

                state = Backtrack;
                break;
				}

            pos += 19;
            if (((pos >= runtextend)
                || (!CharInClass(Char.ToLower(text[pos++], CultureInfo.CurrentCulture), "\0\0\u0001d"))) 
                || (3 > runtextend - pos)
                || (Char.ToLower(text[pos], CultureInfo.CurrentCulture) != '0')
                || (Char.ToLower(text[pos + 1], CultureInfo.CurrentCulture) != 'i')
                || (Char.ToLower(text[pos + 2], CultureInfo.CurrentCulture) != 'n')){

                state = Backtrack;
                break;
				}

            pos += 3;
            if (((pos >= runtextend)
                || (!CharInClass(Char.ToLower(text[pos++], CultureInfo.CurrentCulture), "\0\0\u0001d"))) 
                || (3 > runtextend - pos)
                || (Char.ToLower(text[pos], CultureInfo.CurrentCulture) != '0')
                || (Char.ToLower(text[pos + 1], CultureInfo.CurrentCulture) != 'i')
                || (Char.ToLower(text[pos + 2], CultureInfo.CurrentCulture) != 'n')){

                state = Backtrack;
                break;
				}

            pos += 3;
            if (((pos >= runtextend)
                || (!CharInClass(Char.ToLower(text[pos++], CultureInfo.CurrentCulture), "\0\0\u0001d"))) 
                || (3 > runtextend - pos)
                || (Char.ToLower(text[pos], CultureInfo.CurrentCulture) != '0')
                || (Char.ToLower(text[pos + 1], CultureInfo.CurrentCulture) != 'i')
                || (Char.ToLower(text[pos + 2], CultureInfo.CurrentCulture) != 'n')){

                state = Backtrack;
                break;
				}

            pos += 3;
            // Here pos moves past both the closing quote and the ">", so the capture below ends
            // just after the ">".
            if (((pos >= runtextend)
                || (!CharInClass(Char.ToLower(text[pos++], CultureInfo.CurrentCulture), "\0\u0004\0\"#'(")) 
                || ((pos >= runtextend))
                || (Char.ToLower(text[pos++], CultureInfo.CurrentCulture) != '>'))){

				state = Backtrack;
				break;
				}

            // Pops the start pushed at the beginning of Go and records the span. Code 3 undoes it.
            cap = stackArray[stackPosition++];
            Capture(0, cap, pos);
            trackArray[--trackPosition] = cap;
            trackArray[--trackPosition] = 3;
			state = Done;
			break;

					case Done:
						runtextpos = pos;
						return;

					default:
                runtrackpos = trackPosition;
                runstackpos = stackPosition;
                EnsureStorage();
                trackPosition = runtrackpos;
                stackPosition = runstackpos;
                trackArray = runtrack;
                stackArray = runstack;
                // Code 1 drops the stacked start, code 2 gives back whitespace, code 3 removes the
                // capture, and code 0 (the default) ends the attempt.
                switch (trackArray[trackPosition++]) {
                    case 1: stackPosition++; break;
                    case 2: 
						// Retries MatchBody one character earlier. A smaller record is pushed only
						// while more characters can still be given back.
						pos = trackArray[trackPosition++];
						count = trackArray[trackPosition++];
						if ( count > 0) {
							trackArray[--trackPosition] = count - 1;
							trackArray[--trackPosition] = pos - 1;
							trackArray[--trackPosition] = 2;
							}
						state = MatchBody;
						break;
                    case 3:
						stackArray[--stackPosition] = trackArray[trackPosition++];
						Uncapture();
						break;
                    default:
						pos = trackArray[trackPosition++];
						state = Done;
						break;
                    } // switch
						break;
				}
			}
			}
			
		/// <summary>
		/// Searches for the literal "&lt;div&gt;" by testing the character four places ahead, which
		/// is the last character of a candidate. The scan skips ahead based on that character.
		/// </summary>
		protected override bool FindFirstChar() {
            string text = runtext;
            int end = runtextend;
            // If fewer than five characters remain, the loop never runs and the method returns
            // false.
            int pos = runtextpos + 4;

            while (pos < end) {
                char ch = Char.ToLower(text[pos], CultureInfo.CurrentCulture);
                // The candidate is accepted only if the four characters before the ">" are "<div".
                // For "ab<div>", pos goes 4 ('i', skip 2) then 6 ('>'), the check walks back to
                // index 2, and runtextpos becomes 2.
                if (ch == '>') {
                    int start = pos;
                    if ((Char.ToLower(text[--start], CultureInfo.CurrentCulture) == 'v')
                        && (Char.ToLower(text[--start], CultureInfo.CurrentCulture) == 'i')
                        && (Char.ToLower(text[--start], CultureInfo.CurrentCulture) == 'd')
                        && (Char.ToLower(text[--start], CultureInfo.CurrentCulture) == '<')) {
                        runtextpos = start;
                        return true;
                    }
                    // A failed check after ">" only moves one place, because ">" occurs only at
                    // the end of "<div>".
                    pos += 1;
                }
                else {
                    // Each shift lines up the seen character with its place in "<div>": '<' is
                    // four places before the end, so pos moves 4. A character not in "<div>"
                    // allows a full skip of 5.
                    switch (ch) {
                        case '<': pos += 4; break;
                        case 'd': pos += 3; break;
                        case 'i': pos += 2; break;
                        case 'v': pos += 1; break;
                        default: pos += 5; break;
                    }
                }
            }

            // When no candidate is found, runtextpos is set to runtextend and false is returned.
            runtextpos = runtextend;
            return false;
			}

		/// <summary>
		/// Sets the base class's runtrackcount to 4 for this runner.
		/// </summary>
		protected override void InitTrackCount() {
            runtrackcount = 4;
            }
        }
	
	/// <summary>
	/// Each call returns a new QuoteEmail04 runner, so runners never share matching state.
	/// </summary>
	sealed class QuoteEmail04Factory88 : RegexRunnerFactory {
		protected override RegexRunner CreateInstance() 
		{
			return new QuoteEmail04Runner88();
		}
	}

	public class QuoteEmail04 : Regex 
	{
		public QuoteEmail04 () {
			// For example, "<div>\r\n<div style='border:none;border-top:solid #b5c4df
			// 1.0pt;padding:3.0pt 0in 0in 0in'>" matches. Apart from the \s* after the first
			// "<div>", each separator is exactly one whitespace character.
			pattern = "<div>\\s*<div\\sstyle=['\"]border:none;border-top:solid\\s#B5C4DF\\s1\\.0pt;padding:3\\.0pt\\s0in\\s0in\\s0in['\"]>";
			roptions = RegexOptions.IgnoreCase | RegexOptions.Multiline;
			factory = new QuoteEmail04Factory88();
			capsize = 1;
			InitializeReferences();
		}
	}
}
