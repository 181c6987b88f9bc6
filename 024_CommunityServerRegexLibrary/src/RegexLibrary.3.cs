/*
 * Finds two specific opening div tags in text, one carrying a class attribute and one carrying a
 * style attribute, each through a Regex subclass with its own runner. Each public class sets its
 * pattern, options and a factory, and Regex gets a runner from that factory. Regex calls
 * FindFirstChar to jump to the next candidate "<div", then Go to test the whole tag at that spot.
 * Go either records one capture for group 0 and leaves runtextpos at the match end, or unwinds its
 * own track and stack entries and leaves runtextpos at the start. Both runners share the same
 * search and unwind steps and differ in what follows "<div" and the whitespace.
 */
using System;
using System.Text.RegularExpressions;

namespace CommunityServer.RegexLibrary
{
	/// <summary>
	/// Matches the tag in one forward pass with no alternatives, so Go's only backtracking is
	/// undoing its own setup entries when the match fails.
	/// </summary>
	internal class QuoteEmail05Runner89 : RegexRunner
	{
		protected override void Go()
		{
			QuoteEmail05Runner89 quoteEmail05Runner = this;
			// The base class's text, bounds and both stacks are copied into locals; the positions
			// are written back only around EnsureStorage, which may replace the arrays.
			string inputString=runtext;
			int endPos=runtextend;
			int charPosition=runtextpos;
			int[] trackArray=runtrack;
			int trackPos=runtrackpos;
			int[] stackArray=runstack;
			int stackPos=runstackpos;
			int matchStartOffset;
			bool matched=false;
			// Pushes the start position, then a 0 marker; in the unwind loop the 0 is the entry
			// that restores this position and ends the call.
			trackArray[--trackPos] = charPosition;
			trackArray[--trackPos] = 0;
			// The attempt's start goes on the stack so the success path can pop it as the capture
			// start; the 1 marker tells the unwind loop to drop it.
			stackArray[--stackPos] = charPosition;
			trackArray[--trackPos] = 1;
			// The do/while(false) is a block that any failed check leaves by break, with matched
			// still false.
			do
			{
				// Confirms four characters remain before indexing, then compares each one, lowered
				// with the current culture, against the literal, so "<DIV" matches too.
				if (4 > endPos - charPosition || char.ToLower(inputString[charPosition], System.Globalization.CultureInfo.CurrentCulture) != '<' || char.ToLower(inputString[charPosition + 1], System.Globalization.CultureInfo.CurrentCulture) != 'd' || char.ToLower(inputString[charPosition + 2], System.Globalization.CultureInfo.CurrentCulture) != 'i' || char.ToLower(inputString[charPosition + 3], System.Globalization.CultureInfo.CurrentCulture) != 'v')
				{
					break;
				}
				charPosition += 4;
				// Tests one character against a class string in the place of the pattern's \s; a
				// failed test breaks out, so the post-increment does no harm.
				if (charPosition >= endPos || !RegexRunner.CharInClass(char.ToLower(inputString[charPosition++], System.Globalization.CultureInfo.CurrentCulture), "\0\0\u0001d"))
				{
					break;
				}
				if (6 > endPos - charPosition || char.ToLower(inputString[charPosition], System.Globalization.CultureInfo.CurrentCulture) != 'c' || char.ToLower(inputString[charPosition + 1], System.Globalization.CultureInfo.CurrentCulture) != 'l' || char.ToLower(inputString[charPosition + 2], System.Globalization.CultureInfo.CurrentCulture) != 'a' || char.ToLower(inputString[charPosition + 3], System.Globalization.CultureInfo.CurrentCulture) != 's' || char.ToLower(inputString[charPosition + 4], System.Globalization.CultureInfo.CurrentCulture) != 's' || char.ToLower(inputString[charPosition + 5], System.Globalization.CultureInfo.CurrentCulture) != '=')
				{
					break;
				}
				charPosition += 6;
				// One quote character. The opening and closing quotes are tested independently, so
				// they need not be the same character.
				if (charPosition >= endPos || !RegexRunner.CharInClass(char.ToLower(inputString[charPosition++], System.Globalization.CultureInfo.CurrentCulture), "\0\u0004\0\"#'("))
				{
					break;
				}
				// The 11 is the length of the literal that follows, so every index checked stays
				// below endPos.
				if (11 > endPos - charPosition || char.ToLower(inputString[charPosition], System.Globalization.CultureInfo.CurrentCulture) != 'g' || char.ToLower(inputString[charPosition + 1], System.Globalization.CultureInfo.CurrentCulture) != 'm' || char.ToLower(inputString[charPosition + 2], System.Globalization.CultureInfo.CurrentCulture) != 'a' || char.ToLower(inputString[charPosition + 3], System.Globalization.CultureInfo.CurrentCulture) != 'i' || char.ToLower(inputString[charPosition + 4], System.Globalization.CultureInfo.CurrentCulture) != 'l' || char.ToLower(inputString[charPosition + 5], System.Globalization.CultureInfo.CurrentCulture) != '_' || char.ToLower(inputString[charPosition + 6], System.Globalization.CultureInfo.CurrentCulture) != 'q' || char.ToLower(inputString[charPosition + 7], System.Globalization.CultureInfo.CurrentCulture) != 'u' || char.ToLower(inputString[charPosition + 8], System.Globalization.CultureInfo.CurrentCulture) != 'o' || char.ToLower(inputString[charPosition + 9], System.Globalization.CultureInfo.CurrentCulture) != 't' || char.ToLower(inputString[charPosition + 10], System.Globalization.CultureInfo.CurrentCulture) != 'e')
				{
					break;
				}
				charPosition += 11;
				if (charPosition >= endPos || !RegexRunner.CharInClass(char.ToLower(inputString[charPosition++], System.Globalization.CultureInfo.CurrentCulture), "\0\u0004\0\"#'("))
				{
					break;
				}
				// The tag must close right after the second quote; no other attribute or space is
				// accepted there.
				if (charPosition >= endPos || char.ToLower(inputString[charPosition++], System.Globalization.CultureInfo.CurrentCulture) != '>')
				{
					break;
				}
				matched=true;
			}
			while (false);
			if (matched)
			{
				// Pops the start saved at the outset. For input x<div class="gmail_quote"> scanned
				// from 1, the 25-character tag gives Capture(0, 1, 26).
				matchStartOffset=stackArray[stackPos++];
				quoteEmail05Runner.Capture(0, matchStartOffset, charPosition);
				// Pushing the start with marker 2 lets a later unwind put the stack entry back and
				// undo this capture.
				trackArray[--trackPos] = matchStartOffset;
				trackArray[--trackPos] = 2;
				// Leaving runtextpos at the match end tells the caller where the match stopped.
				runtextpos=charPosition;
				return;
			}
			while (true)
			{
				// Positions are stored before EnsureStorage, which may grow and replace the
				// arrays, and both arrays are reloaded after it; without the reload, later writes
				// would go to the old arrays.
				runtrackpos=trackPos;
				runstackpos=stackPos;
				quoteEmail05Runner.EnsureStorage();
				trackPos=runtrackpos;
				stackPos=runstackpos;
				trackArray=runtrack;
				stackArray=runstack;
				int num=trackArray[trackPos++];
				// Marker 1 discards the start position that was pushed onto the stack.
				if (num == 1)
				{
					stackPos++;
					continue;
				}
				// Marker 2 restores the saved start onto the stack and removes the last capture.
				if (num == 2)
				{
					stackArray[--stackPos] = trackArray[trackPos++];
					quoteEmail05Runner.Uncapture();
					continue;
				}
				// Any other marker, here the 0, is followed by the saved start; returning with
				// runtextpos there and no capture reports no match at this position.
				charPosition = trackArray[trackPos++];
				runtextpos=charPosition;
				return;
			}
		}

		/// <summary>
		/// A skip search for "&lt;div": it reads the character three ahead, the last of the four,
		/// and shifts by that character's distance from the end of "&lt;div", or by 4 if it is not
		/// in it.
		/// </summary>
		protected override bool FindFirstChar()
		{
			int runtextpos=this.runtextpos + 3;
			string runtext=this.runtext;
			int runtextend=this.runtextend;
			int num;
			while (runtextpos < runtextend)
			{
				char current=char.ToLower(runtext[runtextpos], System.Globalization.CultureInfo.CurrentCulture);
				int shift;
				if (current != 'v')
				{
					switch (current)
					{
					case '<':
						shift=3;
						break;
					case 'd':
						shift=2;
						break;
					case 'i':
						shift=1;
						break;
					default:
						shift=4;
						break;
					}
				}
				else
				{
					num=runtextpos;
					// For "ab<div" from 0, index 3 is 'd', so the shift is 2 to index 5, 'v';
					// indexes 4, 3 and 2 then read 'i', 'd', '<', and runtextpos becomes 2.
					if (char.ToLower(runtext[--num], System.Globalization.CultureInfo.CurrentCulture) != 'i' || char.ToLower(runtext[--num], System.Globalization.CultureInfo.CurrentCulture) != 'd' || char.ToLower(runtext[--num], System.Globalization.CultureInfo.CurrentCulture) != '<')
					{
						// The scan started three ahead and only moves forward, so these backward
						// reads never go before the original runtextpos. A 'v' that lacks "<di"
						// before it shifts by 1, since 'v' occurs only last in "<div".
						shift=1;
					}
					else
					{
						this.runtextpos=num;
						return true;
					}
				}
				runtextpos += shift;
			}
			// With no candidate left, runtextpos moves to the end and false stops the scan.
			this.runtextpos=this.runtextend;
			return false;
		}

		protected override void InitTrackCount()
		{
			// Sets the track count the base runner uses when sizing its arrays for this runner.
			base.runtrackcount=3;
		}
	}
	internal class QuoteEmail05Factory89 : RegexRunnerFactory
	{
		/// <summary>
		/// Each call creates a fresh runner with its own stacks and positions.
		/// </summary>
		protected override RegexRunner CreateInstance() => new QuoteEmail05Runner89();
	}
	public class QuoteEmail05 : Regex
	{
		/// <summary>
		/// capsize 1 means only group 0, the whole match, exists, which fits the single Capture(0,
		/// ...) in Go. InitializeReferences runs after the fields are set.
		/// </summary>
		public QuoteEmail05()
		{
			pattern="<div\\sclass=['\"]gmail_quote['\"]>";
			roptions=RegexOptions.IgnoreCase | RegexOptions.Multiline;
			factory=new QuoteEmail05Factory89();
			capsize=1;
			InitializeReferences();
		}
	}
	/// <summary>
	/// Same steps as the first runner, with a longer run of literals and two single-character
	/// whitespace positions.
	/// </summary>
	internal class QuoteEmail06Runner90 : RegexRunner
	{
		protected override void Go()
		{
			QuoteEmail06Runner90 quoteEmail06Runner = this;
			string inputString=runtext;
			int endPos=runtextend;
			int charPosition=runtextpos;
			int[] trackArray=runtrack;
			int trackPos=runtrackpos;
			int[] stackArray=runstack;
			int stackPos=runstackpos;
			int matchStartOffset;
			bool matched=false;
			trackArray[--trackPos] = charPosition;
			trackArray[--trackPos] = 0;
			stackArray[--stackPos] = charPosition;
			trackArray[--trackPos] = 1;
			do
			{
				// The pattern spells DIV and BACKGROUND in uppercase, but these literals are
				// lowercase and the input is lowered, so any case matches.
				if (4 > endPos - charPosition || char.ToLower(inputString[charPosition], System.Globalization.CultureInfo.CurrentCulture) != '<' || char.ToLower(inputString[charPosition + 1], System.Globalization.CultureInfo.CurrentCulture) != 'd' || char.ToLower(inputString[charPosition + 2], System.Globalization.CultureInfo.CurrentCulture) != 'i' || char.ToLower(inputString[charPosition + 3], System.Globalization.CultureInfo.CurrentCulture) != 'v')
				{
					break;
				}
				charPosition += 4;
				if (charPosition >= endPos || !RegexRunner.CharInClass(char.ToLower(inputString[charPosition++], System.Globalization.CultureInfo.CurrentCulture), "\0\0\u0001d"))
				{
					break;
				}
				if (6 > endPos - charPosition || char.ToLower(inputString[charPosition], System.Globalization.CultureInfo.CurrentCulture) != 's' || char.ToLower(inputString[charPosition + 1], System.Globalization.CultureInfo.CurrentCulture) != 't' || char.ToLower(inputString[charPosition + 2], System.Globalization.CultureInfo.CurrentCulture) != 'y' || char.ToLower(inputString[charPosition + 3], System.Globalization.CultureInfo.CurrentCulture) != 'l' || char.ToLower(inputString[charPosition + 4], System.Globalization.CultureInfo.CurrentCulture) != 'e' || char.ToLower(inputString[charPosition + 5], System.Globalization.CultureInfo.CurrentCulture) != '=')
				{
					break;
				}
				charPosition += 6;
				if (charPosition >= endPos || !RegexRunner.CharInClass(char.ToLower(inputString[charPosition++], System.Globalization.CultureInfo.CurrentCulture), "\0\u0004\0\"#'("))
				{
					break;
				}
				// Checks the eleven characters of the lowercase "background:" literal after
				// confirming that many remain.
				if (11 > endPos - charPosition || char.ToLower(inputString[charPosition], System.Globalization.CultureInfo.CurrentCulture) != 'b' || char.ToLower(inputString[charPosition + 1], System.Globalization.CultureInfo.CurrentCulture) != 'a' || char.ToLower(inputString[charPosition + 2], System.Globalization.CultureInfo.CurrentCulture) != 'c' || char.ToLower(inputString[charPosition + 3], System.Globalization.CultureInfo.CurrentCulture) != 'k' || char.ToLower(inputString[charPosition + 4], System.Globalization.CultureInfo.CurrentCulture) != 'g' || char.ToLower(inputString[charPosition + 5], System.Globalization.CultureInfo.CurrentCulture) != 'r' || char.ToLower(inputString[charPosition + 6], System.Globalization.CultureInfo.CurrentCulture) != 'o' || char.ToLower(inputString[charPosition + 7], System.Globalization.CultureInfo.CurrentCulture) != 'u' || char.ToLower(inputString[charPosition + 8], System.Globalization.CultureInfo.CurrentCulture) != 'n' || char.ToLower(inputString[charPosition + 9], System.Globalization.CultureInfo.CurrentCulture) != 'd' || char.ToLower(inputString[charPosition + 10], System.Globalization.CultureInfo.CurrentCulture) != ':')
				{
					break;
				}
				charPosition += 11;
				// A second character from the same class as the one after "<div", in the place of
				// the pattern's \s before the '#' text.
				if (charPosition >= endPos || !RegexRunner.CharInClass(char.ToLower(inputString[charPosition++], System.Globalization.CultureInfo.CurrentCulture), "\0\0\u0001d"))
				{
					break;
				}
				// Compares the seven-character literal that follows as plain text; its letters
				// match in either case.
				if (7 > endPos - charPosition || char.ToLower(inputString[charPosition], System.Globalization.CultureInfo.CurrentCulture) != '#' || char.ToLower(inputString[charPosition + 1], System.Globalization.CultureInfo.CurrentCulture) != 'f' || char.ToLower(inputString[charPosition + 2], System.Globalization.CultureInfo.CurrentCulture) != '5' || char.ToLower(inputString[charPosition + 3], System.Globalization.CultureInfo.CurrentCulture) != 'f' || char.ToLower(inputString[charPosition + 4], System.Globalization.CultureInfo.CurrentCulture) != '5' || char.ToLower(inputString[charPosition + 5], System.Globalization.CultureInfo.CurrentCulture) != 'f' || char.ToLower(inputString[charPosition + 6], System.Globalization.CultureInfo.CurrentCulture) != '5')
				{
					break;
				}
				charPosition += 7;
				if (charPosition >= endPos || !RegexRunner.CharInClass(char.ToLower(inputString[charPosition++], System.Globalization.CultureInfo.CurrentCulture), "\0\u0004\0\"#'("))
				{
					break;
				}
				if (charPosition >= endPos || char.ToLower(inputString[charPosition++], System.Globalization.CultureInfo.CurrentCulture) != '>')
				{
					break;
				}
				matched=true;
			}
			while (false);
			if (matched)
			{
				// The capture start comes from the stack entry pushed at the outset, as in the
				// first runner.
				matchStartOffset=stackArray[stackPos++];
				quoteEmail06Runner.Capture(0, matchStartOffset, charPosition);
				trackArray[--trackPos] = matchStartOffset;
				trackArray[--trackPos] = 2;
				runtextpos=charPosition;
				return;
			}
			while (true)
			{
				// Same write-back and reload around EnsureStorage as the first runner.
				runtrackpos=trackPos;
				runstackpos=stackPos;
				quoteEmail06Runner.EnsureStorage();
				trackPos=runtrackpos;
				stackPos=runstackpos;
				trackArray=runtrack;
				stackArray=runstack;
				int num=trackArray[trackPos++];
				if (num == 1)
				{
					stackPos++;
					continue;
				}
				if (num == 2)
				{
					stackArray[--stackPos] = trackArray[trackPos++];
					quoteEmail06Runner.Uncapture();
					continue;
				}
				charPosition = trackArray[trackPos++];
				runtextpos=charPosition;
				return;
			}
		}

		/// <summary>
		/// The same "&lt;div" skip search, since both patterns begin with that literal.
		/// </summary>
		protected override bool FindFirstChar()
		{
			int runtextpos=this.runtextpos + 3;
			string runtext=this.runtext;
			int runtextend=this.runtextend;
			int num;
			while (runtextpos < runtextend)
			{
				char current=char.ToLower(runtext[runtextpos], System.Globalization.CultureInfo.CurrentCulture);
				int shift;
				if (current != 'v')
				{
					switch (current)
					{
					case '<':
						shift=3;
						break;
					case 'd':
						shift=2;
						break;
					case 'i':
						shift=1;
						break;
					default:
						shift=4;
						break;
					}
				}
				else
				{
					num=runtextpos;
					if (char.ToLower(runtext[--num], System.Globalization.CultureInfo.CurrentCulture) != 'i' || char.ToLower(runtext[--num], System.Globalization.CultureInfo.CurrentCulture) != 'd' || char.ToLower(runtext[--num], System.Globalization.CultureInfo.CurrentCulture) != '<')
					{
						shift=1;
					}
					else
					{
						this.runtextpos=num;
						return true;
					}
				}
				runtextpos += shift;
			}
			this.runtextpos=this.runtextend;
			return false;
		}

		protected override void InitTrackCount()
		{
			base.runtrackcount=3;
		}
	}
	internal class QuoteEmail06Factory90 : RegexRunnerFactory
	{
		protected override RegexRunner CreateInstance() => new QuoteEmail06Runner90();
	}
	public class QuoteEmail06 : Regex
	{
		/// <summary>
		/// IgnoreCase, together with the runner's lowered comparisons, means the uppercase text in
		/// this pattern still matches lowercase input.
		/// </summary>
		public QuoteEmail06()
		{
			pattern="<DIV\\sstyle=['\"]BACKGROUND:\\s#f5f5f5['\"]>";
			roptions=RegexOptions.IgnoreCase | RegexOptions.Multiline;
			factory=new QuoteEmail06Factory90();
			capsize=1;
			InitializeReferences();
		}
	}
}
