/*
 * Writes timestamped console messages unless the shared quiet-mode flag is set.
 */
using System;

namespace Minonex.WinPro.CLI
{
	public class LocalLog
	{
		public static void Log(string message)
		{
			if(!Operation.QuietMode)
			{
				Console.WriteLine("{0} : {1}", DateTime.Now, message);
			}
		}		
	}
}
