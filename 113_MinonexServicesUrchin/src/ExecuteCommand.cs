using System;
using System.Diagnostics;

namespace Minonex.Services.Urchin
{
	/// <summary>
	/// This class provides methods to execute commands.
	/// </summary>
	public class ExecuteCommand
	{
        /// <summary>
        /// Execute single-line stdout commands
        /// </summary>
        /// <param name="command">The executable/command to run.</param>
        /// <param name="args">Command line arguments to pass to the program.</param>
        /// <param name="stdout">Output stream of the command, which is trimmed.</param>
        /// <param name="stderr">Error stream of the command, which is trimmed.</param>
        /// <returns>Returns exit status of the command.</returns>
		public static int Execute(string command,
				string args,
				out string stdout,
				out string stderr) 
		{
			// Exit status -99 means the process could not be run or read, and both outputs then
			// hold the exception message.
			int exitStatus = 0;
			try 
			{
				Process p = new Process();
				p.StartInfo.FileName = command;
				p.StartInfo.UseShellExecute = false;
				p.StartInfo.RedirectStandardOutput = true;
				p.StartInfo.RedirectStandardError = true;
				p.StartInfo.Arguments = args;
		    
				p.Start();
  	    
				// Standard output is read to the end before standard error; a child that fills the
				// error pipe while output is still open can block both sides.
				stdout = p.StandardOutput.ReadToEnd().Trim();
				stderr = p.StandardError.ReadToEnd().Trim();
				// Waiting only after both streams are drained keeps a full output pipe from
				// stalling the child before it exits.
				p.WaitForExit();
  	    
				exitStatus = p.ExitCode;
				p.Close();
			} 
			catch (Exception e) 
			{
				exitStatus = -99;
				stdout = e.Message.ToString();
				stderr = e.Message.ToString();
			}
			return (exitStatus);
		}

        /// <summary>
        /// Execute multi-line stdout commands
        /// </summary>
        /// <param name="command">The executable/command to run.</param>
        /// <param name="args">Command line arguments to pass to the program.</param>
        /// <param name="stdout">Output stream of the command, which is trimmed.</param>
        /// <param name="stderr">Error stream of the command, which is trimmed.</param>
        /// <returns>Returns exit status of the command.</returns>
		public static int MultiLineExecute(string command,
				string args,
				ref string[] stdout,
				out string stderr) 
		{
			int exitStatus = 0;
			// Index of the next free slot in the caller's array; one line is stored per slot.
			int j=0;
			try 
			{
				Process p = new Process();
				p.StartInfo.FileName = command;
				p.StartInfo.UseShellExecute = false;
				p.StartInfo.RedirectStandardOutput = true;
				p.StartInfo.RedirectStandardError = true;
				p.StartInfo.Arguments = args;
		    
				p.Start();
  	    
				string line;
				while((line = p.StandardOutput.ReadLine()) != null)
				{
					// The caller must size the array for every output line; an extra line throws
					// IndexOutOfRangeException, which is caught below and returns -99.
					stdout[j++]=line.Trim();
				}
				
				stderr = p.StandardError.ReadToEnd().Trim();
				p.WaitForExit();
  	    
				exitStatus = p.ExitCode;
				p.Close();
			} 
			catch (Exception e) 
			{
				exitStatus = -99;
				// On failure the message overwrites the first slot, so an empty array throws here
				// and the exception leaves the method.
				stdout[0] = e.Message.ToString();
				stderr = e.Message.ToString();
				return (exitStatus);
			}
			return (exitStatus);
		}
	}
}
