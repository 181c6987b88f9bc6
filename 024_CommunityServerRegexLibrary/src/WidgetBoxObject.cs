/*
 * Tests whether text from its very start is an object tag whose children are movie params or
 * embeds pointing at the widget host, other params, or non-word filler, closed by </object> at the
 * end. Go is a state machine in which each step that leaves a choice pushes a numeric code onto
 * the track array. The default state pops the latest code and resumes from that choice. The stack
 * array holds the match start, the loop's last iteration start and lookahead save points, and
 * letters are compared after lowercasing with the current culture.
 */
namespace CommunityServer.RegexLibrary {
	using System;
	using System.Text.RegularExpressions;
	using System.Globalization;
	internal class WidgetBoxObjectRunner62 : RegexRunner {
		protected override void Go() {
			const int Backtrack = 0;
			const int AfterLeadingSpace = 1;
			const int AfterObjectAttributes = 2;
			const int ItemStart = 3;
			const int MovieQuote = 4;
			const int MovieEnd = 5;
			const int ParamStart = 6;
			const int ParamRest = 7;
			const int ParamEnd = 8;
			const int EmbedStart = 9;
			const int EmbedSource = 10;
			const int EmbedQuote = 11;
			const int EmbedEnd = 12;
			const int Whitespace = 13;
			const int LoopCheck = 14;
			const int Closing = 15;
			const int Finish = 16;

			string text = runtext;
			int textBegin = runtextbeg;
			int textEnd = runtextend;
			int pos = runtextpos;
			int[] track = runtrack;
			int trackPos = runtrackpos;
			int[] stack = runstack;
			int stackPos = runstackpos;
			int scanStart;
			int crawlPos;
			int loopMark;
			int matchStart;

			track[--trackPos] = pos;
			track[--trackPos] = 0;
			stack[--stackPos] = pos;
			track[--trackPos] = 1;
			int state = Backtrack;
			// The ^ anchor. When Go is entered past runtextbeg, the state stays Backtrack, which
			// unwinds through codes 1 and 0 and fails.
			if (pos <= textBegin) {
				scanStart = pos;
				pos = SkipNonWord(text, pos, textEnd);
				PushGreedy(track, ref trackPos, pos - scanStart, pos, 2);
				state = AfterLeadingSpace;
			}
			while (true) {
				switch (state) {
					case AfterLeadingSpace:
						state = Backtrack;
						if (MatchesLiteral(text, pos, textEnd, "<object")) {
							pos += 7;
							scanStart = pos;
							pos = SkipUntil(text, pos, textEnd, '>');
							PushGreedy(track, ref trackPos, pos - scanStart, pos, 3);
							state = AfterObjectAttributes;
						}
						break;
					case AfterObjectAttributes:
						state = Backtrack;
						// [^>]* stops at '>' or at the text end, so this checks that the stop
						// really is '>'. It then seeds the loop mark with -1 so the first
						// iteration never counts as empty.
						if (pos < textEnd && Char.ToLower(text[pos++], CultureInfo.CurrentCulture) == '>') {
							stack[--stackPos] = -1;
							track[--trackPos] = 1;
							state = LoopCheck;
						}
						break;
					case ItemStart:
						// Code 4 keeps this position so a failed movie-param branch retries the
						// same spot as a plain param. Codes 7 and 12 chain on to the embed branch
						// and the \W* branch the same way.
						track[--trackPos] = pos;
						track[--trackPos] = 4;
						state = Backtrack;
						if (MatchesLiteral(text, pos, textEnd, "<param name=\"movie\" value=\"http://widgetserver.com")) {
							pos += 50;
							scanStart = pos;
							pos = SkipUntil(text, pos, textEnd, '"');
							PushGreedy(track, ref trackPos, pos - scanStart, pos, 5);
							state = MovieQuote;
						}
						break;
					case MovieQuote:
						state = Backtrack;
						if (pos < textEnd && Char.ToLower(text[pos++], CultureInfo.CurrentCulture) == '"') {
							PushLazy(track, ref trackPos, textEnd - pos, pos, 6);
							state = MovieEnd;
						}
						break;
					case MovieEnd:
						state = Backtrack;
						if (MatchesLiteral(text, pos, textEnd, "/>")) {
							pos += 2;
							state = LoopCheck;
						}
						break;
					case ParamStart:
						track[--trackPos] = pos;
						track[--trackPos] = 7;
						state = Backtrack;
						if (MatchesLiteral(text, pos, textEnd, "<param name=\"")) {
							pos += 13;
							// Saves the track depth and capture position before testing for movie.
							// If the word matches, both are restored and the state stays
							// Backtrack, popping code 7, so the negative lookahead rejects this
							// branch. If it does not match, code 9 is popped and ParamRest resumes
							// at the saved position.
							stack[--stackPos] = runtrack.Length - trackPos;
							stack[--stackPos] = Crawlpos();
							track[--trackPos] = 8;
							track[--trackPos] = pos;
							track[--trackPos] = 9;
							if (MatchesLiteral(text, pos, textEnd, "movie")) {
								pos += 5;
								crawlPos = stack[stackPos++];
								trackPos = runtrack.Length - stack[stackPos++];
								while (crawlPos != Crawlpos()) {
									Uncapture();
								}
							}
						}
						break;
					case ParamRest:
						crawlPos = stack[stackPos++];
						trackPos = runtrack.Length - stack[stackPos++];
						track[--trackPos] = crawlPos;
						track[--trackPos] = 10;
						PushLazy(track, ref trackPos, textEnd - pos, pos, 11);
						state = ParamEnd;
						break;
					case ParamEnd:
						state = Backtrack;
						if (MatchesLiteral(text, pos, textEnd, "/>")) {
							pos += 2;
							state = LoopCheck;
						}
						break;
					case EmbedStart:
						track[--trackPos] = pos;
						track[--trackPos] = 12;
						state = Backtrack;
						if (MatchesLiteral(text, pos, textEnd, "<embed")) {
							pos += 6;
							scanStart = pos;
							pos = SkipUntil(text, pos, textEnd, '>');
							PushGreedy(track, ref trackPos, pos - scanStart, pos, 13);
							state = EmbedSource;
						}
						break;
					case EmbedSource:
						state = Backtrack;
						if (MatchesLiteral(text, pos, textEnd, "src=\"http://widgetserver.com")) {
							pos += 28;
							scanStart = pos;
							pos = SkipUntil(text, pos, textEnd, '"');
							PushGreedy(track, ref trackPos, pos - scanStart, pos, 14);
							state = EmbedQuote;
						}
						break;
					case EmbedQuote:
						state = Backtrack;
						if (pos < textEnd && Char.ToLower(text[pos++], CultureInfo.CurrentCulture) == '"') {
							PushLazy(track, ref trackPos, textEnd - pos, pos, 15);
							state = EmbedEnd;
						}
						break;
					case EmbedEnd:
						state = Backtrack;
						if (MatchesLiteral(text, pos, textEnd, "/>")) {
							pos += 2;
							state = LoopCheck;
						}
						break;
					case Whitespace:
						scanStart = pos;
						pos = SkipNonWord(text, pos, textEnd);
						PushGreedy(track, ref trackPos, pos - scanStart, pos, 16);
						state = LoopCheck;
						break;
					case LoopCheck:
						// An iteration that consumed nothing (pos equals the last mark) ends the *
						// loop, which keeps it from repeating forever. Otherwise the new mark and
						// code 17 are recorded so backtracking can exit the loop here.
						loopMark = stack[stackPos++];
						track[--trackPos] = loopMark;
						if (loopMark != pos) {
							track[--trackPos] = pos;
							stack[--stackPos] = pos;
							track[--trackPos] = 17;
							// trackPos and stackPos count free slots downward, so only with over
							// 100 and 75 free does it go straight on. Otherwise code 18 routes
							// through the default path, where EnsureStorage can grow the arrays
							// before ItemStart.
							if (trackPos > 100 && stackPos > 75) {
								state = ItemStart;
							} else {
								track[--trackPos] = 18;
								state = Backtrack;
							}
							break;
						}
						track[--trackPos] = 19;
						state = Closing;
						break;
					case Closing:
						state = Backtrack;
						if (MatchesLiteral(text, pos, textEnd, "</object>")) {
							pos += 9;
							scanStart = pos;
							pos = SkipNonWord(text, pos, textEnd);
							PushGreedy(track, ref trackPos, pos - scanStart, pos, 20);
							state = Finish;
						}
						break;
					case Finish:
						// The $ anchor without Multiline accepts textEnd, or one before it when
						// that last character is '\n'. For example, with textEnd 20, pos 19 passes
						// only if text[19] is '\n'.
						if (pos < textEnd - 1 || pos < textEnd && text[pos] != '\n') {
							state = Backtrack;
							break;
						}
						matchStart = stack[stackPos++];
						Capture(0, matchStart, pos);
						track[--trackPos] = matchStart;
						track[--trackPos] = 21;
						runtextpos = pos;
						return;
					default:
						// Copies the local indices back before EnsureStorage, which may replace
						// runtrack and runstack, then reloads them.
						runtrackpos = trackPos;
						runstackpos = stackPos;
						EnsureStorage();
						trackPos = runtrackpos;
						stackPos = runstackpos;
						track = runtrack;
						stack = runstack;
						switch (track[trackPos++]) {
							case 1:
								stackPos++;
								break;
							case 2:
								pos = PopGreedy(track, ref trackPos, 2);
								state = AfterLeadingSpace;
								break;
							case 3:
								pos = PopGreedy(track, ref trackPos, 3);
								state = AfterObjectAttributes;
								break;
							case 4:
								pos = track[trackPos++];
								state = ParamStart;
								break;
							case 5:
								pos = PopGreedy(track, ref trackPos, 5);
								state = MovieQuote;
								break;
							case 6:
								if (PopLazy(text, track, ref trackPos, ref pos, 6)) {
									state = MovieEnd;
								}
								break;
							case 7:
								pos = track[trackPos++];
								state = EmbedStart;
								break;
							case 8:
								stackPos += 2;
								break;
							case 9:
								pos = track[trackPos++];
								state = ParamRest;
								break;
							case 10:
								crawlPos = track[trackPos++];
								while (crawlPos != Crawlpos()) {
									Uncapture();
								}
								break;
							case 11:
								if (PopLazy(text, track, ref trackPos, ref pos, 11)) {
									state = ParamEnd;
								}
								break;
							case 12:
								pos = track[trackPos++];
								state = Whitespace;
								break;
							case 13:
								pos = PopGreedy(track, ref trackPos, 13);
								state = EmbedSource;
								break;
							case 14:
								pos = PopGreedy(track, ref trackPos, 14);
								state = EmbedQuote;
								break;
							case 15:
								if (PopLazy(text, track, ref trackPos, ref pos, 15)) {
									state = EmbedEnd;
								}
								break;
							case 16:
								pos = PopGreedy(track, ref trackPos, 16);
								state = LoopCheck;
								break;
							case 17:
								// Backs out of a loop iteration by restoring its start, dropping
								// its mark and moving on to Closing. Code 19 puts the older mark
								// back if Closing fails too.
								pos = track[trackPos++];
								stackPos++;
								track[--trackPos] = 19;
								state = Closing;
								break;
							case 18:
								state = ItemStart;
								break;
							case 19:
								stack[--stackPos] = track[trackPos++];
								break;
							case 20:
								pos = PopGreedy(track, ref trackPos, 20);
								state = Finish;
								break;
							case 21:
								stack[--stackPos] = track[trackPos++];
								Uncapture();
								break;
							default:
								runtextpos = track[trackPos++];
								return;
						}
						break;
				}
			}
		}
		/// <summary>
		/// Only the text's start can satisfy ^, so any later start is refused and runtextpos moves
		/// to the end to stop scanning.
		/// </summary>
		protected override bool FindFirstChar() {
			if (runtextpos > runtextbeg) {
				runtextpos = runtextend;
				return false;
			}
			return true;
		}
		protected override void InitTrackCount() {
			runtrackcount = 25;
		}
		/// <summary>
		/// Lowercases each text character with the current culture, so the literal must already be
		/// lowercase. Returns false when fewer characters remain than the literal needs.
		/// </summary>
		private static bool MatchesLiteral(string text, int pos, int end, string literal) {
			if (literal.Length > end - pos) {
				return false;
			}
			for (int i = 0; i < literal.Length; i++) {
				if (Char.ToLower(text[pos + i], CultureInfo.CurrentCulture) != literal[i]) {
					return false;
				}
			}
			return true;
		}
		private static int SkipNonWord(string text, int pos, int end) {
			while (pos < end && CharInClass(Char.ToLower(text[pos], CultureInfo.CurrentCulture), "\u0001\u0000\n\u0000\u0002\u0004\u0005\u0003\u0001\u0006\t\u0013\u0000")) {
				pos++;
			}
			return pos;
		}
		private static int SkipUntil(string text, int pos, int end, char stop) {
			while (pos < end && Char.ToLower(text[pos], CultureInfo.CurrentCulture) != stop) {
				pos++;
			}
			return pos;
		}
		/// <summary>
		/// Lets backtracking give back a greedy run one character at a time. For example, a run
		/// from 0 to 3 stores count 2 at position 2, and PopGreedy then yields 2, 1 and 0 in turn,
		/// re-pushing each smaller count until the count is 0.
		/// </summary>
		private static void PushGreedy(int[] track, ref int trackPos, int count, int pos, int code) {
			if (count > 0) {
				track[--trackPos] = count - 1;
				track[--trackPos] = pos - 1;
				track[--trackPos] = code;
			}
		}
		private static int PopGreedy(int[] track, ref int trackPos, int code) {
			int pos = track[trackPos++];
			int count = track[trackPos++];
			PushGreedy(track, ref trackPos, count, pos, code);
			return pos;
		}
		private static void PushLazy(int[] track, ref int trackPos, int remaining, int pos, int code) {
			if (remaining > 0) {
				track[--trackPos] = remaining - 1;
				track[--trackPos] = pos;
				track[--trackPos] = code;
			}
		}
		/// <summary>
		/// Extends a lazy run by one character that passes the CharInClass test. For example,
		/// PushLazy(3, 10) allows pops checking text[10], text[11] and text[12], and after those
		/// nothing more is stored. Returning false leaves the state Backtrack so the next older
		/// code is popped.
		/// </summary>
		private static bool PopLazy(string text, int[] track, ref int trackPos, ref int pos, int code) {
			pos = track[trackPos++];
			int remaining = track[trackPos++];
			if (!CharInClass(Char.ToLower(text[pos++], CultureInfo.CurrentCulture), "\u0001\u0002\0>?")) {
				return false;
			}
			PushLazy(track, ref trackPos, remaining, pos, code);
			return true;
		}
	}
	internal class WidgetBoxObjectFactory62 : RegexRunnerFactory {
		protected override RegexRunner CreateInstance() {
			return new WidgetBoxObjectRunner62();
		}
	}
	public class WidgetBoxObject : Regex {
		public WidgetBoxObject() {
			pattern = "^\\W*<object[^>]*>(?:<param name=\"movie\" value=\"http://widgetserver\\.com[^\"]*\"[^>]*?" +
			"/>|<param name=\"(?!movie)[^>]*?/>|<embed[^>]*src=\"http://widgetserver\\.com[^\"]*\"[^>]*" +
			"?/>|\\W*)*</object>\\W*$";
			roptions = RegexOptions.IgnoreCase | RegexOptions.Singleline;
			factory = new WidgetBoxObjectFactory62();
			capsize = 1;
			InitializeReferences();
		}
	}
}
