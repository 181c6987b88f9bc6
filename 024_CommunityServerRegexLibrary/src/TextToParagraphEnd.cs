/*
 * Matches the closing paragraph tag </p> in any letter case, using a Regex subclass with explicit
 * matching code. TextToParagraphEnd sets up the base Regex with the pattern and a factory that
 * produces TextToParagraphEndRunner94. In that runner, FindFirstChar moves quickly to a spot
 * ending in '>' that is preceded by </p, and Go checks the four characters and captures them as
 * group 0.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using CommunityServer.RegexLibrary;

namespace CommunityServer.RegexLibrary
{
	internal class TextToParagraphEndRunner94 : RegexRunner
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

		    // Saves the start on the track and stack with codes 0 and 1 so a failed attempt can be
		    // unwound.
		    track[--trackPos] = pos;
		    track[--trackPos] = 0;
		    stack[--stackPos] = pos;
		    track[--trackPos] = 1;

		    // The four characters are lowercased before comparison, so </P> matches as well.
		    if (textEnd - pos >= 4 &&
		        char.ToLower(text[pos], CultureInfo.CurrentCulture) == '<' &&
		        char.ToLower(text[pos + 1], CultureInfo.CurrentCulture) == '/' &&
		        char.ToLower(text[pos + 2], CultureInfo.CurrentCulture) == 'p' &&
		        char.ToLower(text[pos + 3], CultureInfo.CurrentCulture) == '>')
		    {
		        pos += 4;
		        int matchStart = stack[stackPos++];
		        // On success group 0 covers exactly the four tag characters and runtextpos moves
		        // past the '>'.
		        Capture(0, matchStart, pos);
		        track[--trackPos] = matchStart;
		        track[--trackPos] = 2;
		        runtextpos = pos;
		        return; // success
		    }

		    // backtracking
		    while (true)
		    {
		        // Failure path: storage may be reallocated by EnsureStorage, so the local copies
		        // are refreshed each pass.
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
		            // Code 0 puts runtextpos back at the attempt's start and returns with nothing
		            // captured.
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
		    // Begins where the '>' of a match at runtextpos would be. Example: in ab</p>, pos 3
		    // holds '/', shift 2 reaches '>' at 5, the backward check finds p, / and < at 4, 3 and
		    // 2, and runtextpos becomes 2.
		    int pos = runtextpos + 3;

		    while (pos < textEnd)
		    {
		        char current = char.ToLower(text[pos], CultureInfo.CurrentCulture);
		        if (current != '>')
		        {
		            int shift;
		            switch (current)
		            {
		                case '/':
		                    shift = 2;
		                    break;
		                case '<':
		                    shift = 3;
		                    break;
		                // The shift is the character's distance from the pattern's end: p is one
		                // before '>', '/' two and '<' three, and any other character skips all
		                // four.
		                case 'p':
		                    shift = 1;
		                    break;
		                default:
		                    shift = 4;
		                    break;
		            }
		            pos += shift;
		            continue;
		        }

		        int start = pos;
		        if (char.ToLower(text[--start], CultureInfo.CurrentCulture) == 'p' &&
		            char.ToLower(text[--start], CultureInfo.CurrentCulture) == '/' &&
		            char.ToLower(text[--start], CultureInfo.CurrentCulture) == '<')
		        {
		            runtextpos = start;
		            return true;
		        }
		        // A '>' without </p before it advances by one only.
		        pos += 1;
		    }

		    // No occurrence remains, so the search ends with runtextpos at the text end.
		    runtextpos = runtextend;
		    return false;
           
		}

		protected override void InitTrackCount()
		{

		    this.runtrackcount = 3;
           
		}

		public TextToParagraphEndRunner94()
		{
		}
	}
   
	internal class TextToParagraphEndFactory94 : RegexRunnerFactory
	{
   
		protected override RegexRunner CreateInstance()
		{

		    return new TextToParagraphEndRunner94();
           
		}

		public TextToParagraphEndFactory94()
		{
		}
	}

	public class TextToParagraphEnd : Regex
	{

		public TextToParagraphEnd()
		{

		    pattern = "</p>";
		    roptions = System.Text.RegularExpressions.RegexOptions.IgnoreCase;
		    factory = new TextToParagraphEndFactory94();
		    capsize = 1;
		    InitializeReferences();
           
		}
	}
}
