/*
 * Finds each case-insensitive occurrence of the literal href="/ in a string, as a Regex subclass
 * with hand-written matching. ConvertLocalHref gives the Regex base its pattern, options and
 * factory. The factory creates ConvertLocalHrefRunner95 instances. FindFirstChar in each runner
 * scans ahead for a candidate start, and Go then checks the seven characters there and records the
 * match as group 0.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using CommunityServer.RegexLibrary;

namespace CommunityServer.RegexLibrary
{
	internal class ConvertLocalHrefRunner95 : RegexRunner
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

		    // Before the literal is tried, the original position goes on the track under code 0
		    // and on the stack as the match start, followed by code 1, so the backtracking loop
		    // can unwind both in reverse order.
		    track[--trackPos] = pos;
		    track[--trackPos] = 0;
		    stack[--stackPos] = pos;
		    track[--trackPos] = 1;

		    // Each character is lowercased with the current culture before the comparison, so
		    // HREF="/ and Href="/ also match; the length test keeps pos + 6 inside the text.
		    if (textEnd - pos >= 7 &&
		        char.ToLower(text[pos], CultureInfo.CurrentCulture) == 'h' &&
		        char.ToLower(text[pos + 1], CultureInfo.CurrentCulture) == 'r' &&
		        char.ToLower(text[pos + 2], CultureInfo.CurrentCulture) == 'e' &&
		        char.ToLower(text[pos + 3], CultureInfo.CurrentCulture) == 'f' &&
		        char.ToLower(text[pos + 4], CultureInfo.CurrentCulture) == '=' &&
		        char.ToLower(text[pos + 5], CultureInfo.CurrentCulture) == '"' &&
		        char.ToLower(text[pos + 6], CultureInfo.CurrentCulture) == '/')
		    {
		        pos += 7;
		        int matchStart = stack[stackPos++];
		        // Group 0 spans from the saved start to just past the slash, so a successful match
		        // is exactly seven characters long.
		        Capture(0, matchStart, pos);
		        track[--trackPos] = matchStart;
		        track[--trackPos] = 2;
		        runtextpos = pos;
		        return; // success
		    }

		    // backtracking
		    while (true)
		    {
		        // Reached when the literal does not match here; EnsureStorage may replace the
		        // track and stack arrays, so the locals are written back first and reloaded
		        // afterwards.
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
		            // Code 0 ends the unwinding: runtextpos returns to where Go began and no
		            // capture remains, which the base runner treats as no match at this position.
		            default:
		                runtextpos = track[trackPos++];
		                return;
		        }
		    }
           
		}

		protected override bool FindFirstChar()
		{

		    string text = runtext;
		    int textEnd = runtextend;
		    // Starts where the closing slash would sit for a match beginning at runtextpos, then
		    // skips by the seen character's distance from the pattern's end. Example: in a href="/
		    // pos starts at 6 on '=', jumps 2 to the slash at 8, and the backward check finds h at
		    // 2, so runtextpos becomes 2.
		    int pos = runtextpos + 6;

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
		                case 'f':
		                    shift = 3;
		                    break;
		                case 'e':
		                    shift = 4;
		                    break;
		                case 'r':
		                    shift = 5;
		                    break;
		                case 'h':
		                    shift = 6;
		                    break;
		                // A character absent from the pattern cannot lie inside any match, so the
		                // whole pattern length of 7 can be skipped.
		                default:
		                    shift = 7;
		                    break;
		            }
		            pos += shift;
		            continue;
		        }

		        int start = pos;
		        if (char.ToLower(text[--start], CultureInfo.CurrentCulture) == '"' &&
		            char.ToLower(text[--start], CultureInfo.CurrentCulture) == '=' &&
		            char.ToLower(text[--start], CultureInfo.CurrentCulture) == 'f' &&
		            char.ToLower(text[--start], CultureInfo.CurrentCulture) == 'e' &&
		            char.ToLower(text[--start], CultureInfo.CurrentCulture) == 'r' &&
		            char.ToLower(text[--start], CultureInfo.CurrentCulture) == 'h')
		        {
		            runtextpos = start;
		            return true;
		        }
		        // The slash matched but an earlier character did not; a one-step move cannot skip
		        // a possible start.
		        pos += 1;
		    }

		    // Returning false with runtextpos at the end tells the base runner that no further
		    // match exists.
		    runtextpos = runtextend;
		    return false;
           
		}

		protected override void InitTrackCount()
		{

		    this.runtrackcount = 3;
           
		}

		public ConvertLocalHrefRunner95()
		{
		}
	}
   
	internal class ConvertLocalHrefFactory95 : RegexRunnerFactory
	{
   
		protected override RegexRunner CreateInstance()
		{

		    return new ConvertLocalHrefRunner95();
           
		}

		public ConvertLocalHrefFactory95()
		{
		}
	}

	public class ConvertLocalHref : Regex
	{

		public ConvertLocalHref()
		{

		    // capsize 1 records only group 0, the whole match; IgnoreCase agrees with the
		    // lowercasing the runner does.
		    pattern = "href=\"/";
		    roptions = System.Text.RegularExpressions.RegexOptions.IgnoreCase;
		    factory = new ConvertLocalHrefFactory95();
		    capsize = 1;
		    InitializeReferences();
           
		}
	}

}
