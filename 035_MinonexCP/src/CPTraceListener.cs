using System.Diagnostics;
using System.IO;

namespace Minonex.CP
{
	/// <summary>Writes the panel's trace lines into its log file (the stream LocalLog.Init opened), each line at once.</summary>
	public class CPTraceListener : TextWriterTraceListener
	{
		public CPTraceListener(Stream stream, string name) : base(stream, name)
		{
		}

		public override void WriteLine(string message)
		{
			base.WriteLine(message);
			Flush();
		}
	}
}
