/*
 * Locates each case-insensitive occurrence of the literal src="/ through a Regex subclass whose
 * matching logic is written out by hand. ConvertLocalSrc sets the pattern, options and factory on
 * the Regex base. The factory builds ConvertLocalSrcRunner96, in which FindFirstChar jumps to a
 * likely start and Go confirms the six characters there, capturing them as group 0.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using CommunityServer.RegexLibrary;

namespace CommunityServer.RegexLibrary
{
	internal class ConvertLocalSrcRunner96 : RegexRunner
	{
   
		protected override void Go()
		{

		    string text = runtext;
		    int textEnd = runtextend;
		    int pos = runtextpos;
		    int[] track = runtrack;
		    int trackPos = runtrackpos;
		    int[] stack = runstack;
		    int stackPos = runstackpos;

		    // The start position is saved on both the track (with code 0) and the stack, then code
		    // 1 is pushed; the backtracking loop pops these in reverse to undo the attempt.
		    track[--trackPos] = pos;
		    track[--trackPos] = 0;
		    stack[--stackPos] = pos;
		    track[--trackPos] = 1;

		    // The length check keeps pos + 5 in range; lowercasing each character under the
		    // current culture lets SRC="/ match too.
		    if (textEnd - pos >= 6 &&
		        char.ToLower(text[pos], CultureInfo.CurrentCulture) == 's' &&
		        char.ToLower(text[pos + 1], CultureInfo.CurrentCulture) == 'r' &&
		        char.ToLower(text[pos + 2], CultureInfo.CurrentCulture) == 'c' &&
		        char.ToLower(text[pos + 3], CultureInfo.CurrentCulture) == '=' &&
		        char.ToLower(text[pos + 4], CultureInfo.CurrentCulture) == '"' &&
		        char.ToLower(text[pos + 5], CultureInfo.CurrentCulture) == '/')
		    {
		        pos += 6;
		        int matchStart = stack[stackPos++];
		        // The capture always covers six characters, from the saved start through the
		        // slash.
		        Capture(0, matchStart, pos);
		        track[--trackPos] = matchStart;
		        track[--trackPos] = 2;
		        runtextpos = pos;
		        return; // success
		    }

		    // backtracking
		    while (true)
		    {
		        // Locals are stored before EnsureStorage and reloaded after it, because it may
		        // grow and replace the arrays.
		        runtrackpos = trackPos;
		        runstackpos = stackPos;
		        EnsureStorage();
		        trackPos = runtrackpos;
		        stackPos = runstackpos;
		        track = runtrack;
		        stack = runstack;
		        switch (track[trackPos++])
		        {
		            case 1:
		                stackPos++;
		                break;
		            case 2:
		                stack[--stackPos] = track[trackPos++];
		                Uncapture();
		                break;
		            default:
		                // Restores runtextpos to the attempt's starting position and leaves
		                // without a capture, reporting failure at this position.
		                runtextpos = track[trackPos++];
		                return;
		        }
		    }
           
		}

		protected override bool FindFirstChar()
		{

		    string text = runtext;
		    int textEnd = runtextend;
		    // Skip search keyed on the final slash. Example: in x src="/ pos starts at 5 on '=',
		    // moves 2 to the slash at 7, and the backward check through 6 down to 2 succeeds,
		    // giving runtextpos 2.
		    int pos = runtextpos + 5;

		    while (pos < textEnd)
		    {
		        char current = char.ToLower(text[pos], CultureInfo.CurrentCulture);
		        if (current != '/')
		        {
		            int shift;
		            switch (current)
		            {
		                case '"':
		                    shift = 1;
		                    break;
		                case '=':
		                    shift = 2;
		                    break;
		                case 'c':
		                    shift = 3;
		                    break;
		                case 'r':
		                    shift = 4;
		                    break;
		                case 's':
		                    shift = 5;
		                    break;
		                // Any character outside src="/ allows a jump of the full pattern length,
		                // 6.
		                default:
		                    shift = 6;
		                    break;
		            }
		            pos += shift;
		            continue;
		        }

		        int start = pos;
		        if (char.ToLower(text[--start], CultureInfo.CurrentCulture) == '"' &&
		            char.ToLower(text[--start], CultureInfo.CurrentCulture) == '=' &&
		            char.ToLower(text[--start], CultureInfo.CurrentCulture) == 'c' &&
		            char.ToLower(text[--start], CultureInfo.CurrentCulture) == 'r' &&
		            char.ToLower(text[--start], CultureInfo.CurrentCulture) == 's')
		        {
		            runtextpos = start;
		            return true;
		        }
		        // A slash not preceded by src=" only advances one step, so no overlapping start is
		        // missed.
		        pos += 1;
		    }

		    // Setting runtextpos to the end with false stops the base runner's search.
		    runtextpos = runtextend;
		    return false;
           
		}

		protected override void InitTrackCount()
		{

		    this.runtrackcount = 3;
           
		}

		public ConvertLocalSrcRunner96()
		{
		}
	}
   
	internal class ConvertLocalSrcFactory96 : RegexRunnerFactory
	{
   
		protected override RegexRunner CreateInstance()
		{

		    return new ConvertLocalSrcRunner96();
           
		}

		public ConvertLocalSrcFactory96()
		{
		}
	}

	public class ConvertLocalSrc : Regex
	{

		public ConvertLocalSrc()
		{

		    pattern = "src=\"/";
		    // IgnoreCase matches what the runner does, and capsize 1 leaves room for group 0
		    // alone.
		    roptions = System.Text.RegularExpressions.RegexOptions.IgnoreCase;
		    factory = new ConvertLocalSrcFactory96();
		    capsize = 1;
		    InitializeReferences();
           
		}
	}

}
