using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary
{
	// Matches with BBCodes' own pattern and options through the interpreter.
	internal class BBCodesRunner30 : InterpretedRegexRunner {
	}

	/// <summary>
	/// Supplies runners for BBCodes; each match operation gets its own BBCodesRunner30 instance
	/// from CreateInstance.
	/// </summary>
	internal class BBCodesFactory30 : System.Text.RegularExpressions.RegexRunnerFactory {
	
		protected override System.Text.RegularExpressions.RegexRunner CreateInstance() {
			return new BBCodesRunner30();
		}
	}
	public class BBCodes: System.Text.RegularExpressions.Regex {
		public BBCodes()  {
			// Matches an opening tag, an optional =value, header= or file= option with plain,
			// &quot; or &#34; quotes, then lazy contents up to the closing tag named by the same
			// command.
			pattern = "\\[(?<command>b|i|u|left|center|right|note|code|url|link|img|color|email|size|font|align|float|list)\\s*(?:=(?:\"|&quot;|&#34;)?(?<params>[^\\]]*?)(?:\"|&quot;|&#34;)?|header=(?:\"|&quot;|&#34;)?(?<header>[^\\]]*?)(?:\"|&quot;|&#34;)?|file=(?:\"|&quot;|&#34;)?(?<file>[^\\]]*?)(?:\"|&quot;|&#34;)?)?\\s*?](?<contents>.*?)\\[/\\k<command>\\s*\\]";
			roptions = System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline;
			factory = new BBCodesFactory30();
			capnames = new System.Collections.Hashtable();
			capnames.Add("params", 2);
			capnames.Add("command", 1);
			capnames.Add("contents", 5);
			// Group numbers here must agree with capslist order and with the numbers the runner
			// passes to Capture.
			capnames.Add("0", 0);
			capnames.Add("header", 3);
			capnames.Add("file", 4);
			capslist = new String[]{"0", "command", "params", "header", "file", "contents"};
			capsize = 6;
			InitializeReferences();
		}
	}
}
