/*
 * Checks, ignoring case, whether the scanned text is an HTML object snippet whose data and embed
 * source start with fixed URLs, optionally followed by one div holding a link to a fixed domain.
 * Only characters from one class may surround the snippet. Go runs a state machine over the Step
 * values. Every step that leaves a choice pushes a saved position and an opcode onto runtrack, and
 * loop marks and counts live on runstack. On failure, Backtrack pops an opcode and names the step
 * to resume. FindFirstChar limits attempts to the start of the range.
 */
namespace CommunityServer.RegexLibrary {
	using System;
	using System.Globalization;
	using System.Text.RegularExpressions;

	internal class SpringWidgetsRunner60 : RegexRunner {
		/// <summary>
		/// Class strings in the form CharInClass reads; lazy runs extend only over
		/// NotGreaterThanClass.
		/// </summary>
		private const string NotGreaterThanClass = "\u0001\u0002\0>?";
		private const string NotAngleBracketsClass = "\u0001\u0004\0<=>?";
		private const string NonWordClass = "\u0001\u0000\n\u0000\u0002\u0004\u0005\u0003\u0001\u0006\t\u0013\u0000";

		/// <summary>
		/// Each value is a resume point in the pattern; Backtrack and NoMatch have no case and fall
		/// to the default branch.
		/// </summary>
		private enum Step {
			Backtrack,
			NoMatch,
			ObjectTag,
			DataUrl,
			DataQuote,
			ObjectTagEnd,
			Param,
			ParamEnd,
			Embed,
			EmbedSrc,
			EmbedSrcQuote,
			EmbedTagEnd,
			EmbedClose,
			EmbedCloseLoop,
			Other,
			ObjectLoop,
			ObjectClose,
			Widget,
			Div,
			DivTagEnd,
			Anchor,
			Href,
			Www,
			WwwLoop,
			Domain,
			DomainQuote,
			AnchorTagEnd,
			AnchorClose,
			DivClose,
			WidgetLoop,
			Tail,
			End
		}

		protected override void Go() {
			// The bottom of runtrack holds the start under opcode 0, which the default branch of
			// Backtrack uses to restore runtextpos and end. The start also goes on runstack for
			// the capture, and opcode 1 drops it on failure.
			PushTrack(runtextpos);
			PushTrack(0);
			PushStack(runtextpos);
			PushTrack(1);

			Step step = Step.Backtrack;
			// Any later start unwinds opcodes 1 and 0 at once; the leading run is given back one
			// character at a time by opcode 2.
			if (runtextpos <= runtextbeg) {
				GreedySet(NonWordClass, 2);
				step = Step.ObjectTag;
			}

			while (true) {
				switch (step) {
				case Step.ObjectTag:
					// Literals are lowercase and MatchLiteral lowercases the input, so "<OBJECT"
					// matches too.
					if (MatchLiteral("<object")) { StartLazy(3); step = Step.DataUrl; }
					else step = Step.Backtrack;
					break;
				case Step.DataUrl:
					if (MatchLiteral("data=\"http://downloads.thespringbox.com")) { GreedyNotOne('"', 4); step = Step.DataQuote; }
					else step = Step.Backtrack;
					break;
				case Step.DataQuote:
					if (MatchChar('"')) { GreedyNotOne('>', 5); step = Step.ObjectTagEnd; }
					else step = Step.Backtrack;
					break;
				case Step.ObjectTagEnd:
					// The -1 mark lets the first pass of the content loop run before anything is
					// consumed.
					if (MatchChar('>')) {
						PushStack(-1);
						PushTrack(1);
						step = Step.ObjectLoop; }
					else step = Step.Backtrack;
					break;
				// First branch of the loop body; opcode 6 returns to the saved position for Embed,
				// and opcode 8 then falls back to Other.
				case Step.Param:
					PushTrack(runtextpos);
					PushTrack(6);
					if (MatchLiteral("<param")) { StartLazy(7); step = Step.ParamEnd; }
					else step = Step.Backtrack;
					break;
				case Step.ParamEnd:
					step = MatchLiteral("/>") ? Step.ObjectLoop : Step.Backtrack;
					break;
				case Step.Embed:
					PushTrack(runtextpos);
					PushTrack(8);
					if (MatchLiteral("<embed")) { StartLazy(9); step = Step.EmbedSrc; }
					else step = Step.Backtrack;
					break;
				case Step.EmbedSrc:
					if (MatchLiteral("src=\"http://downloads.thespringbox.com")) { GreedyNotOne('"', 10); step = Step.EmbedSrcQuote; }
					else step = Step.Backtrack;
					break;
				case Step.EmbedSrcQuote:
					if (MatchChar('"')) { StartLazy(11); step = Step.EmbedTagEnd; }
					else step = Step.Backtrack;
					break;
				case Step.EmbedTagEnd:
					// The closing embed tag is optional: it is tried first, and opcode 13 retries
					// without it.
					if (MatchChar('>')) { StartOptional(); step = Step.EmbedCloseLoop; }
					else step = Step.Backtrack;
					break;
				case Step.EmbedClose:
					step = MatchLiteral("</embed>") ? Step.EmbedCloseLoop : Step.Backtrack;
					break;
				case Step.EmbedCloseLoop:
					step = CheckOptional(Step.EmbedClose, Step.ObjectLoop, 13, 14);
					break;
				// Last branch, a possibly empty run that opcode 16 gives back one character at a
				// time.
				case Step.Other:
					GreedySet(NonWordClass, 16);
					step = Step.ObjectLoop;
					break;
				// If the pass that just ended consumed nothing, the loop stops, so an empty Other
				// can't repeat forever. Otherwise opcode 17 lets backtracking end the loop here
				// and try the closing tag.
				case Step.ObjectLoop: {
						int mark = PopStack();
						PushTrack(mark);
						if (mark != runtextpos) {
							PushTrack(runtextpos);
							PushStack(runtextpos);
							PushTrack(17);
							// When storage is low, opcode 18 sends control through Backtrack,
							// which calls EnsureStorage, then resumes at Param.
							if (HasRoom()) step = Step.Param;
							else { PushTrack(18); step = Step.Backtrack; } }
						else {
							PushTrack(19);
							step = Step.ObjectClose; }
						break; }
				case Step.ObjectClose:
					if (MatchLiteral("</object>")) { StartOptional(); step = Step.WidgetLoop; }
					else step = Step.Backtrack;
					break;
				case Step.Widget:
					GreedySet(NonWordClass, 20);
					step = Step.Div;
					break;
				case Step.Div:
					if (MatchLiteral("<div")) { GreedyNotOne('>', 21); step = Step.DivTagEnd; }
					else step = Step.Backtrack;
					break;
				case Step.DivTagEnd:
					if (MatchChar('>')) { GreedySet(NonWordClass, 22); step = Step.Anchor; }
					else step = Step.Backtrack;
					break;
				case Step.Anchor:
					if (MatchLiteral("<a")) { StartLazy(23); step = Step.Href; }
					else step = Step.Backtrack;
					break;
				case Step.Href:
					if (MatchLiteral("href=\"http://")) { StartOptional(); step = Step.WwwLoop; }
					else step = Step.Backtrack;
					break;
				case Step.Www:
					step = MatchLiteral("www.") ? Step.WwwLoop : Step.Backtrack;
					break;
				case Step.WwwLoop:
					step = CheckOptional(Step.Www, Step.Domain, 24, 25);
					break;
				case Step.Domain:
					if (MatchLiteral("springwidgets.com")) { GreedyNotOne('"', 26); step = Step.DomainQuote; }
					else step = Step.Backtrack;
					break;
				case Step.DomainQuote:
					if (MatchChar('"')) { GreedyNotOne('>', 27); step = Step.AnchorTagEnd; }
					else step = Step.Backtrack;
					break;
				case Step.AnchorTagEnd:
					if (MatchChar('>')) { GreedySet(NotAngleBracketsClass, 28); step = Step.AnchorClose; }
					else step = Step.Backtrack;
					break;
				case Step.AnchorClose:
					if (MatchLiteral("</a>")) { GreedySet(NonWordClass, 29); step = Step.DivClose; }
					else step = Step.Backtrack;
					break;
				case Step.DivClose:
					step = MatchLiteral("</div>") ? Step.WidgetLoop : Step.Backtrack;
					break;
				case Step.WidgetLoop:
					step = CheckOptional(Step.Widget, Step.Tail, 30, 31);
					break;
				case Step.Tail:
					GreedySet(NonWordClass, 32);
					step = Step.End;
					break;
				case Step.End: {
						// Passes only at the end of the range or before one final newline: with
						// runtextend 10, position 9 passes if runtext[9] is '\n', and position 8
						// fails.
						if (runtextpos < runtextend - 1 || runtextpos < runtextend && runtext[runtextpos] != '\n') {
							step = Step.Backtrack;
							break; }
						// Group 0 runs from the start saved in Go; opcode 33 would undo the
						// capture and put the start back.
						int start = PopStack();
						Capture(0, start, runtextpos);
						PushTrack(start);
						PushTrack(33);
						return; }
				default:
					// NoMatch comes only from the default opcode, which Go pushed first, so every
					// choice is used up.
					step = Backtrack();
					if (step == Step.NoMatch) return;
					break;
				} } }

		/// <summary>
		/// EnsureStorage runs first so that pushes made while restoring have room.
		/// </summary>
		private Step Backtrack() {
			EnsureStorage();
			switch (PopTrack()) {
			case 1: runstackpos++; return Step.Backtrack;
			case 2: BackGreedy(2); return Step.ObjectTag;
			case 3: return BackLazy(3) ? Step.DataUrl : Step.Backtrack;
			case 4: BackGreedy(4); return Step.DataQuote;
			case 5: BackGreedy(5); return Step.ObjectTagEnd;
			case 6: runtextpos = PopTrack(); return Step.Embed;
			case 7: return BackLazy(7) ? Step.ParamEnd : Step.Backtrack;
			case 8: runtextpos = PopTrack(); return Step.Other;
			case 9: return BackLazy(9) ? Step.EmbedSrc : Step.Backtrack;
			case 10: BackGreedy(10); return Step.EmbedSrcQuote;
			case 11: return BackLazy(11) ? Step.EmbedTagEnd : Step.Backtrack;
			// Discards the mark and count StartOptional left on runstack.
			case 12: runstackpos += 2; return Step.Backtrack;
			case 13: return BackOptional() ? Step.ObjectLoop : Step.Backtrack;
			case 14: return Step.EmbedClose;
			// Undoes leaving an optional group by putting its mark and count back on runstack.
			case 15: {
					int count = PopTrack();
					PushStack(PopTrack());
					PushStack(count);
					return Step.Backtrack; }
			case 16: BackGreedy(16); return Step.ObjectLoop;
			// Drops the last loop pass: the position goes back, its runstack entry is discarded
			// and the closing tag is tried.
			case 17:
				runtextpos = PopTrack();
				runstackpos++;
				PushTrack(19);
				return Step.ObjectClose;
			case 18: return Step.Param;
			case 19: PushStack(PopTrack()); return Step.Backtrack;
			case 20: BackGreedy(20); return Step.Div;
			case 21: BackGreedy(21); return Step.DivTagEnd;
			case 22: BackGreedy(22); return Step.Anchor;
			case 23: return BackLazy(23) ? Step.Href : Step.Backtrack;
			case 24: return BackOptional() ? Step.Domain : Step.Backtrack;
			case 25: return Step.Www;
			case 26: BackGreedy(26); return Step.DomainQuote;
			case 27: BackGreedy(27); return Step.AnchorTagEnd;
			case 28: BackGreedy(28); return Step.AnchorClose;
			case 29: BackGreedy(29); return Step.DivClose;
			case 30: return BackOptional() ? Step.Tail : Step.Backtrack;
			case 31: return Step.Widget;
			case 32: BackGreedy(32); return Step.End;
			case 33:
				PushStack(PopTrack());
				Uncapture();
				return Step.Backtrack;
			default:
				// We never matched
				runtextpos = PopTrack();
				return Step.NoMatch;
			} }

		private void PushTrack(int value) {
			// Both stacks grow downward: a push decrements the index and a pop increments it.
			runtrack[--runtrackpos] = value; }

		private int PopTrack() {
			return runtrack[runtrackpos++]; }

		private void PushStack(int value) {
			runstack[--runstackpos] = value; }

		private int PopStack() {
			return runstack[runstackpos++]; }

		/// <summary>
		/// Below these indexes a loop pass is deferred through Backtrack so storage can grow first.
		/// </summary>
		private bool HasRoom() {
			return runtrackpos > 144 && runstackpos > 108; }

		/// <summary>
		/// Uses the current culture, so case folding follows the thread's culture.
		/// </summary>
		private char LowerAt(int index) {
			return Char.ToLower(runtext[index], CultureInfo.CurrentCulture); }

		/// <summary>
		/// Fails without consuming when fewer characters remain than the literal has.
		/// </summary>
		private bool MatchLiteral(string literal) {
			if (literal.Length > runtextend - runtextpos) return false;
			for (int k = 0; k < literal.Length; k++) {
				if (LowerAt(runtextpos + k) != literal[k]) return false; }
			runtextpos += literal.Length;
			return true; }

		/// <summary>
		/// Advances even on a mismatch; every caller backtracks on false, and the opcodes restore
		/// the position.
		/// </summary>
		private bool MatchChar(char ch) {
			if (runtextpos >= runtextend) return false;
			return LowerAt(runtextpos++) == ch; }

		private void GreedyNotOne(char ch, int op) {
			int available = runtextend - runtextpos;
			int left = available + 1;
			// left counts down from available+1, so consumed = available - left: with 5 available
			// and ch third, left stops at 3 and 2 characters are taken.
			while (--left > 0) {
				if (LowerAt(runtextpos++) == ch) { runtextpos--; break; } }
			FinishGreedy(available, left, op); }

		private void GreedySet(string set, int op) {
			int available = runtextend - runtextpos;
			int left = available + 1;
			while (--left > 0) {
				if (!CharInClass(LowerAt(runtextpos++), set)) { runtextpos--; break; } }
			FinishGreedy(available, left, op); }

		/// <summary>
		/// Pushes nothing when no character was consumed. Otherwise it records how many more
		/// characters may be given back and the position after giving back one.
		/// </summary>
		private void FinishGreedy(int available, int left, int op) {
			if (available > left) {
				PushTrack(available - left - 1);
				PushTrack(runtextpos - 1);
				PushTrack(op); } }

		/// <summary>
		/// Resumes one character shorter and re-arms while more can be given back.
		/// </summary>
		private void BackGreedy(int op) {
			runtextpos = PopTrack();
			int remaining = PopTrack();
			if (remaining > 0) {
				PushTrack(remaining - 1);
				PushTrack(runtextpos - 1);
				PushTrack(op); } }

		/// <summary>
		/// The lazy run starts empty; each backtrack may extend it by one character while text
		/// remains.
		/// </summary>
		private void StartLazy(int op) {
			int remaining = runtextend - runtextpos;
			if (remaining > 0) {
				PushTrack(remaining - 1);
				PushTrack(runtextpos);
				PushTrack(op); } }

		/// <summary>
		/// Returns false when the next character isn't in the class, so matching backtracks
		/// further.
		/// </summary>
		private bool BackLazy(int op) {
			runtextpos = PopTrack();
			int remaining = PopTrack();
			if (!CharInClass(LowerAt(runtextpos++), NotGreaterThanClass)) return false;
			if (remaining > 0) {
				PushTrack(remaining - 1);
				PushTrack(runtextpos);
				PushTrack(op); }
			return true; }

		private void StartOptional() {
			PushStack(-1);
			PushStack(0);
			PushTrack(12); }

		/// <summary>
		/// Enters the body only while count is below 1, so each optional group runs at most once
		/// and greedily. Exiting pushes opcode 15 for undoing.
		/// </summary>
		private Step CheckOptional(Step body, Step after, int leaveOp, int enterOp) {
			int count = PopStack();
			int mark = PopStack();
			PushTrack(mark);
			if ((mark != runtextpos || count < 0) && count < 1) {
				PushStack(runtextpos);
				PushStack(count + 1);
				PushTrack(leaveOp);
				if (HasRoom()) return body;
				PushTrack(enterOp);
				return Step.Backtrack; }
			PushTrack(count);
			PushTrack(15);
			return after; }

		/// <summary>
		/// Undoes a body pass: with count back at 0, the position returns to where the body began
		/// and matching continues past the group.
		/// </summary>
		private bool BackOptional() {
			int count = PopStack() - 1;
			if (count >= 0) {
				runtextpos = PopStack();
				PushTrack(count);
				PushTrack(15);
				return true; }
			runstack[runstackpos] = PopTrack();
			PushStack(count);
			return false; }

		/// <summary>
		/// Any later start jumps to the end and reports no candidate.
		/// </summary>
		protected override bool FindFirstChar() {
			if (runtextpos > runtextbeg) { runtextpos = runtextend; return false; }
			return true; }
		/// <summary>
		/// Sets the runtrackcount that RegexRunner uses when sizing its storage.
		/// </summary>
		protected override void InitTrackCount() {
			runtrackcount = 36; }
		}
	}
