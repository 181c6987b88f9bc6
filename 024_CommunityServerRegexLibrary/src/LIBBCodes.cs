/*
 * Finds "[*]" items and the text after each one, which runs up to the next '[' or the end of the
 * input, and exposes that text as the "contents" group. FindFirstChar finds the next literal
 * "[*]", and Go then records the whole match and the contents. Matching is case sensitive.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary
{
	internal class LIBBCodesRunner31 : System.Text.RegularExpressions.RegexRunner {

		protected override void Go() {
			string text = runtext;
			int start = runtextpos;
			int end = runtextend;
			if (end - start < 3 || text[start] != '[' || text[start + 1] != '*' || text[start + 2] != ']') {
				runtextpos = start;
				return;
			}
			int contentsStart = start + 3;
			int pos = contentsStart;
			// Contents stop before any '[', so "[*]apple[*]pear" matches "[*]apple" with contents
			// "apple", and the next search starts at the second tag, while "[*][*]" gives empty
			// contents.
			while (pos < end && text[pos] != '[') {
				pos++;
			}
			Capture(1, contentsStart, pos);
			Capture(0, start, pos);
			runtextpos = pos;
		}

		protected override bool FindFirstChar() {
			string text = runtext;
			int end = runtextend;
			for (int pos = runtextpos; pos + 3 <= end; pos++) {
				if (text[pos] == '[' && text[pos + 1] == '*' && text[pos + 2] == ']') {
					runtextpos = pos;
					return true;
				}
			}
			runtextpos = runtextend;
			return false;
		}

		protected override void InitTrackCount() {
			runtrackcount = 6;
		}
	}
	
	internal class LIBBCodesFactory31 : System.Text.RegularExpressions.RegexRunnerFactory {
	
		protected override System.Text.RegularExpressions.RegexRunner CreateInstance() {
			return new LIBBCodesRunner31();
		}
	}
	public class LIBBCodes: System.Text.RegularExpressions.Regex {
		public LIBBCodes()  {
			pattern = "\\[\\*\\](?<contents>[^\\[]*)";
			roptions = System.Text.RegularExpressions.RegexOptions.Singleline;
			factory = new LIBBCodesFactory31();
			capnames = new System.Collections.Hashtable();
			// capnames maps each group name to its number and capslist maps numbers back to names,
			// and both must agree with the group numbers Go passes to Capture.
			capnames.Add("0", 0);
			capnames.Add("contents", 1);
			capslist = new String[]{"0", "contents"};
			capsize = 2;
			InitializeReferences();
		}
	}
}
