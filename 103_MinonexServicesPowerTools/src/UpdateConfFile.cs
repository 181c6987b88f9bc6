using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Minonex.Services.PowerTools
{
	// The install action that writes a tool's settings into its configuration file (the other half of
	// the partial class; tools' install scripts make it with the file, the file's language and the
	// settings). Each setting replaces the assignment of its name in the file, or is added when the file
	// has none: "$name = 'value';" in PHP and Perl files, "name = value" in other (ini-like) files.
	public partial class UpdateConfFile
	{
		public override void Execute(PowerTool pt)
		{
			string path = pt.toolPath + _file;
			string text = File.ReadAllText(path);
			State["OriginalContent"] = text;
			State["ConfFile"] = path;

			foreach (DictionaryEntry setting in _settings)
			{
				string name = Convert.ToString(setting.Key);
				string value = Convert.ToString(setting.Value);
				string line;
				Regex assignment;
				if (_lang == "php" || _lang == "perl")
				{
					line = "$" + name + " = '" + value.Replace("\\", "\\\\").Replace("'", "\\'") + "';";
					assignment = new Regex(@"^[ \t]*\$" + Regex.Escape(name) + @"[ \t]*=.*?;[ \t]*\r?$", RegexOptions.Multiline);
				}
				else
				{
					line = name + " = " + value;
					assignment = new Regex(@"^[ \t]*" + Regex.Escape(name) + @"[ \t]*=.*?\r?$", RegexOptions.Multiline);
				}

				if (assignment.IsMatch(text))
				{
					text = assignment.Replace(text, line.Replace("$", "$$"), 1);
				}
				else if (_lang == "php" && text.LastIndexOf("?>") >= 0)
				{
					int end = text.LastIndexOf("?>");
					text = text.Substring(0, end) + line + Environment.NewLine + text.Substring(end);
				}
				else
				{
					if (text.Length > 0 && !text.EndsWith("\n"))
						text += Environment.NewLine;
					text += line + Environment.NewLine;
				}
			}
			File.WriteAllText(path, text);
		}

		/// <summary>Puts the file back as it was before Execute.</summary>
		public override void Rollback(PowerTool pt)
		{
			if (State["ConfFile"] != null)
				File.WriteAllText((string)State["ConfFile"], (string)State["OriginalContent"]);
		}
	}
}
