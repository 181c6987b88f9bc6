using System;
using System.Text;
using System.Web;
using System.Web.UI;

namespace Minonex.Lib.UI
{
	/// <summary>Small pieces of markup and encoding the panel's pages use.</summary>
	public class HtmlUtil
	{
		public static Control Br()
		{
			return Br(1);
		}

		public static Control Br(int count)
		{
			return new LiteralControl(Repeat("<br/>", count));
		}

		public static Control nbsp()
		{
			return nbsp(1);
		}

		public static Control nbsp(int count)
		{
			return new LiteralControl(Repeat("&nbsp;", count));
		}

		public static string Encode(string text)
		{
			return HttpUtility.HtmlEncode(text);
		}

		public static string UrlEncode(string text)
		{
			return HttpUtility.UrlEncode(text);
		}

		private static string Repeat(string s, int count)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < count; i++)
				sb.Append(s);
			return sb.ToString();
		}
	}

	/// <summary>How grave an error reported to the user is.</summary>
	public enum Severity
	{
		Warning, Error, Severe,
		WARNING = Warning, ERROR = Error, SEVERE = Severe
	}

	/// <summary>Turns a failure into the message a page shows: the page's text, then what went wrong.</summary>
	public class ErrorHandler
	{
		private Severity severity;
		private string message;
		private Exception exception;

		public ErrorHandler(Severity severity, string message, Exception exception)
		{
			this.severity = severity;
			this.message = message;
			this.exception = exception;
		}

		public Severity Severity
		{
			get { return severity; }
		}

		public string getMessage()
		{
			Exception inner = exception;
			// Remote and reflection calls wrap the back end's error: show the innermost one.
			while (inner != null && inner.InnerException != null)
				inner = inner.InnerException;
			if (inner == null || string.IsNullOrEmpty(inner.Message))
				return message;
			return message + " " + inner.Message;
		}
	}
}
