/*
 * Recognizes the alternatives in its pattern: a double hyphen, a semicolon or either quote
 * character. FindFirstChar jumps to a character that can start a match. Go then tries the
 * two-character alternative before a one-character test, backtracking through codes kept on the
 * track array.
 */
namespace CommunityServer.RegexLibrary {
	using System.Text.RegularExpressions;
	internal class SqlGeneratorSearchRunner63 : RegexRunner {
		protected override void Go() {
			string text = runtext;
			int textEnd = runtextend;
			int pos = runtextpos;
			int[] track = runtrack;
			int trackPos = runtrackpos;
			int[] stack = runstack;
			int stackPos = runstackpos;
			// Code 0 sits at the bottom of the track with the start position, so popping it means
			// every alternative failed and Go returns without a capture.
			track[--trackPos] = pos;
			track[--trackPos] = 0;
			stack[--stackPos] = pos;
			track[--trackPos] = 1;
			track[--trackPos] = pos;
			track[--trackPos] = 2;
			// The two-character alternative is tried first, and code 2 lets backtracking retry the
			// same start with a single character checked against a set.
			bool matched = textEnd - pos >= 2 && text[pos] == '-' && text[pos + 1] == '-';
			if (matched) {
				pos += 2;
			}
			while (true) {
				if (matched) {
					int matchStart = stack[stackPos++];
					Capture(0, matchStart, pos);
					track[--trackPos] = matchStart;
					track[--trackPos] = 3;
					runtextpos = pos;
					return;
				}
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
						pos = track[trackPos++];
						matched = pos < textEnd && CharInClass(text[pos++], "\0\u0006\0\"#'(;<");
						break;
					case 3:
						stack[--stackPos] = track[trackPos++];
						Uncapture();
						break;
					default:
						runtextpos = track[trackPos++];
						return;
				}
			}
		}
		/// <summary>
		/// Stops at the first character that can begin a match and leaves runtextpos there. If
		/// there is none, runtextpos ends at runtextend and false stops the scan.
		/// </summary>
		protected override bool FindFirstChar() {
			int pos = runtextpos;
			string text = runtext;
			int remaining = runtextend - pos;
			if (remaining > 0) {
				bool found = false;
				while (true) {
					remaining--;
					if (CharInClass(text[pos++], "\0\u0008\0\"#'(-.;<")) {
						pos--;
						found = true;
						break;
					}
					if (remaining <= 0) {
						break;
					}
				}
				runtextpos = pos;
				return found;
			}
			return false;
		}
		protected override void InitTrackCount() {
			runtrackcount = 5;
		}
	}
	internal class SqlGeneratorSearchFactory63 : RegexRunnerFactory {
		protected override RegexRunner CreateInstance() {
			return new SqlGeneratorSearchRunner63();
		}
	}
	public class SqlGeneratorSearch : Regex {
		public SqlGeneratorSearch() {
			pattern = "--|;|\'|\"";
			roptions = RegexOptions.Multiline;
			factory = new SqlGeneratorSearchFactory63();
			capsize = 1;
			InitializeReferences();
		}
	}
}
