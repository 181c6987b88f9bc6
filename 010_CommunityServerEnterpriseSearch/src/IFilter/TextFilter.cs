using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace CommunityServer.Enterprise.Search.IFilter
{
	/// <summary>
	/// The text of a document file, as an IFilter for its type gives it.
	/// </summary>
	public interface ICSFilter
	{
		StringBuilder DocumentText { get; }
	}

	/// <summary>
	/// Reads the text of an attachment: plain text files as they are, HTML and XML without their
	/// markup. Other types have no filter: NotImplementedException, which the indexer takes as
	/// "no IFilter could be found" for that file.
	/// </summary>
	public class TextFilter : ICSFilter
	{
		private static readonly Regex markup = new Regex("<[^>]+>", RegexOptions.Compiled);
		private readonly StringBuilder text = new StringBuilder();

		public TextFilter(string fileName)
		{
			switch (Path.GetExtension(fileName).ToLower())
			{
				case ".txt":
				case ".text":
				case ".csv":
				case ".log":
					text.Append(File.ReadAllText(fileName));
					break;
				case ".htm":
				case ".html":
				case ".xml":
					text.Append(markup.Replace(File.ReadAllText(fileName), " "));
					break;
				default:
					throw new NotImplementedException("No IFilter for " + Path.GetFileName(fileName));
			}
		}

		public StringBuilder DocumentText
		{
			get { return text; }
		}
	}
}
