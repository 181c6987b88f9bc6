/*
 * Finds "[hr]" tags in any letter case, with optional whitespace before the closing bracket, as in
 * "[HR ]". HRBBCodes stores the pattern text and options and hands matching to a factory, whose
 * runner does the work in code. FindFirstChar jumps to the next "[hr" start, and Go then checks
 * the rest there and records the match. The pattern string and the runner logic are separate, so a
 * change to one has to be made in the other by hand.
 */
using System;
using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary
{
	internal class HRBBCodesRunner32 : System.Text.RegularExpressions.RegexRunner {

		protected override void Go() {
			string text = runtext;
			int start = runtextpos;
			int end = runtextend;
			System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
			// When fewer than three characters remain or "[hr" is not at this position, Go resets
			// runtextpos and never calls Capture, which reports no match here.
			if (end - start < 3 || char.ToLower(text[start], culture) != '[' || char.ToLower(text[start + 1], culture) != 'h' || char.ToLower(text[start + 2], culture) != 'r') {
				runtextpos = start;
				return;
			}
			int pos = start + 3;
			// Any run of whitespace is allowed, so for "[hr \t]" pos steps past the space and the
			// tab and stops at the bracket.
			while (pos < end && char.IsWhiteSpace(text[pos])) {
				pos++;
			}
			if (pos >= end || char.ToLower(text[pos], culture) != ']') {
				runtextpos = start;
				return;
			}
			pos++;
			Capture(0, start, pos);
			runtextpos = pos;
		}

		protected override bool FindFirstChar() {
			string text = runtext;
			int end = runtextend;
			System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
			// The test pos + 3 <= end keeps text[pos + 2] inside the searched range.
			for (int pos = runtextpos; pos + 3 <= end; pos++) {
				if (char.ToLower(text[pos], culture) == '[' && char.ToLower(text[pos + 1], culture) == 'h' && char.ToLower(text[pos + 2], culture) == 'r') {
					runtextpos = pos;
					return true;
				}
			}
			runtextpos = runtextend;
			return false;
		}

		protected override void InitTrackCount() {
			runtrackcount = 4;
		}
	}
	
	internal class HRBBCodesFactory32 : System.Text.RegularExpressions.RegexRunnerFactory {
	
		protected override System.Text.RegularExpressions.RegexRunner CreateInstance() {
			return new HRBBCodesRunner32();
		}
	}
	public class HRBBCodes: System.Text.RegularExpressions.Regex {
		public HRBBCodes()  {
			pattern = "\\[hr\\s*\\]";
			roptions = System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline;
			factory = new HRBBCodesFactory32();
			// There is only group 0, so one capture slot is enough.
			capsize = 1;
			InitializeReferences();
		}
	}
}
