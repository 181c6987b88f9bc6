using System;
using System.Text.RegularExpressions;

namespace CommunityServer.Components
{
	/// <summary>
	/// Singleton pattern is used to allow for easy creation and modification of standard regular expressions used throughout the Community Server framework.
	/// </summary>
	public class CSRegex
	{
		/// <summary>
		/// One lock object guards every cached pattern in this class, so a caller building one
		/// pattern briefly holds up callers asking for any other. Construction happens at most once
		/// per pattern, so that cost stays small next to a lock per field.
		/// </summary>
		static private readonly object locker = new Object();

		/// <summary>
		/// The constructor is private and the class has only static members, so no instance is ever
		/// created. All access goes through the static accessors below.
		/// </summary>
		private CSRegex()
		{
		}

		#region Regular Expressions

		/// <summary>
		/// Each field starts null and is set once, inside the lock, by its accessor. After that it
		/// always holds the same instance, and no code in this class replaces or clears it.
		/// </summary>
		static private Regex __Spacer;

        /// <summary>
        /// Empty non-whitespace character regex (non-greedy).[CommunityServer.Components.Spacer].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex SpacerRegex()
		{
			// The null check and the assignment are both inside the lock. Two threads that arrive
			// together therefore cannot each build a pattern and return different instances.
			lock (locker)
			{
				if (__Spacer == null)
				{
					// Here the namespace is written with global::, which resolves it from the
					// root. The other accessors use ordinary lookup, and they reach the same type
					// as long as no nearer CommunityServer name hides the root one.
					__Spacer = new global::CommunityServer.RegexLibrary.Spacer();
				}

				// The return is inside the lock, so every caller reads a field that the lock has
				// already published. A Regex instance is immutable once built, so callers can
				// match with the shared instance concurrently.
				return __Spacer;
			}
		}

		static private Regex __SpacerSingleLine;

        /// <summary>
        /// Empty non-whitespace character regex (non-greedy).[CommunityServer.Components.SpacerSingleLine].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex SpacerSingleLineRegex()
		{
			// Same lazy pattern as SpacerRegex: the first caller builds the instance under the
			// shared lock, and later callers get that cached instance back.
			lock (locker)
			{
				if (__SpacerSingleLine == null)
				{
					// The type is named as a separate class rather than a pattern string, so the
					// pattern text and its options are fixed where that class is defined, not
					// here.
					__SpacerSingleLine = new global::CommunityServer.RegexLibrary.SpacerSingleLine();
				}

				return __SpacerSingleLine;
			}
		}

		static private Regex __Email;

        /// <summary>
        /// An e-mail regex.[CommunityServer.Components.Email].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex EmailRegex()
		{
			// Every accessor follows the same rule: check for null, build the pattern, and return
			// it, all under the one lock.
			lock (locker)
			{
				if (__Email == null)
				{
					// This is assigned only when the field is null, so a repeated call never
					// creates a second instance.
					__Email = new CommunityServer.RegexLibrary.Email();
				}

				return __Email;
			}
		}

		static private Regex __NameInvalidChars;

        /// <summary>
        /// Invalid name characters regex.[CommunityServer.Components.NameInvalidChars].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex NameInvalidCharsRegex()
		{
			// Callers share this instance. A Regex holds no state between matches, so sharing it
			// does not carry results from one caller to the next.
			lock (locker)
			{
				if (__NameInvalidChars == null)
				{
					// Built on first request only. A class that never calls this accessor never
					// pays for constructing the pattern.
					__NameInvalidChars = new CommunityServer.RegexLibrary.NameInvalidChars();
				}

				return __NameInvalidChars;
			}
		}

		static private Regex __PostFormattedBody;

        /// <summary>
        /// Post formatted body regex.[CommunityServer.Components.PostFormattedBody].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex PostFormattedBodyRegex()
		{
			// The lock is taken on every call, including once the field is set. That costs a
			// little per call, and in return no read of the field ever happens without the lock.
			lock (locker)
			{
				if (__PostFormattedBody == null)
				{
					__PostFormattedBody = new CommunityServer.RegexLibrary.PostFormattedBody();
				}

				return __PostFormattedBody;
			}
		}

		static private Regex __Link;

        /// <summary>
        /// Url string regex.[CommunityServer.Components.Link].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex LinkRegex()
		{
			// Same lazy, lock-guarded construction as the accessors above. The first successful
			// call fixes the instance for the rest of the process lifetime.
			lock (locker)
			{
				if (__Link == null)
				{
					// If this constructor throws, the field stays null and the exception reaches
					// the caller. The next call tries to build it again.
					__Link = new CommunityServer.RegexLibrary.Link();
				}

				return __Link;
			}
		}

		static private Regex __Value;

        /// <summary>
        /// Url string encoded query value regex[CommunityServer.Components.Value].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex ValueRegex()
		{
			// Lazily built and shared across threads, the same as the other accessors.
			lock (locker)
			{
				if (__Value == null)
				{
					// The returned instance is stored in a static field, so the cached object is
					// shared across requests in the application domain.
					__Value = new CommunityServer.RegexLibrary.Value();
				}

				return __Value;
			}
		}

		static private Regex __Valid;

        /// <summary>
        /// An alphabetical character regex.[CommunityServer.Components.Valid].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex ValidRegex()
		{
			// Lock-guarded lazy construction. Only one Valid instance exists per application
			// domain.
			lock (locker)
			{
				if (__Valid == null)
				{
					__Valid = new CommunityServer.RegexLibrary.Valid();
				}

				return __Valid;
			}
		}

		static private Regex __TrackbackRdf;

        /// <summary>
        /// Trackback rdf data regex.[CommunityServer.Components.TrackbackRdf].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex TrackbackRdfRegex()
		{
			// Same pattern: the first caller constructs the pattern under the lock and every later
			// caller receives that object.
			lock (locker)
			{
				if (__TrackbackRdf == null)
				{
					__TrackbackRdf = new CommunityServer.RegexLibrary.TrackbackRdf();
				}

				return __TrackbackRdf;
			}
		}

		static private Regex __TrackbackPing;

        /// <summary>
        /// Trackback url regex.[CommunityServer.Components.TrackbackPing].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex TrackbackPingRegex()
		{
			// Lazily built under the shared lock and returned as one shared instance.
			lock (locker)
			{
				if (__TrackbackPing == null)
				{
					__TrackbackPing = new CommunityServer.RegexLibrary.TrackbackPing();
				}

				return __TrackbackPing;
			}
		}

		static private Regex __MatchNotTld;

        /// <summary>
        /// Match not TLD regex.[CommunityServer.Components.MatchNotTld].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex MatchNotTldRegex()
		{
			// Lazily built under the shared lock. Callers must not rely on getting a fresh
			// instance, because the same one is always handed back.
			lock (locker)
			{
				if (__MatchNotTld == null)
				{
					__MatchNotTld = new CommunityServer.RegexLibrary.MatchNotTld();
				}

				return __MatchNotTld;
			}
		}

		static private Regex __Whitespace;

        /// <summary>
        /// Empty whitespace character regex (non-greedy).[CommunityServer.Components.Whitespace].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex WhitespaceRegex()
		{
			// The cached instance is built once under the shared lock and then reused.
			lock (locker)
			{
				if (__Whitespace == null)
				{
					__Whitespace = new CommunityServer.RegexLibrary.Whitespace();
				}

				return __Whitespace;
			}
		}

		static private Regex __Html;

        /// <summary>
        /// HTML tag regex.[CommunityServer.Components.Html].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex HtmlRegex()
		{
			// Same lazy construction as the other accessors. Holding the lock while returning the
			// field keeps the field read consistent with the write.
			lock (locker)
			{
				if (__Html == null)
				{
					__Html = new CommunityServer.RegexLibrary.Html();
				}

				return __Html;
			}
		}

		static private Regex __InlineTextHtml;

        /// <summary>
        /// HTML tag regex.[CommunityServer.Components.InlineTextHtml].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex InlineTextHtmlRegex()
		{
			// Lazily built and cached under the shared lock.
			lock (locker)
			{
				if (__InlineTextHtml == null)
				{
					__InlineTextHtml = new CommunityServer.RegexLibrary.InlineTextHtml();
				}

				return __InlineTextHtml;
			}
		}

        static private Regex __ValidProtocols;

        /// <summary>
        /// Valid protocols regex.[CommunityServer.Components.ValidProtocols].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
        static public Regex ValidProtocolsRegex()
        {
            // Lazily built on first call. Later calls return the cached object without
            // constructing it again.
            lock (locker)
            {
                if (__ValidProtocols == null)
                {
                    __ValidProtocols = new CommunityServer.RegexLibrary.ValidProtocols();
                }

                return __ValidProtocols;
            }
        }

        static private Regex __ValidGuid;

        /// <summary>
        /// Guid regex.[CommunityServer.Components.ValidGuid].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
        static public Regex ValidGuidRegex()
        {
            // Guarded by the single class-wide lock, like every other accessor here.
            lock (locker)
            {
                if (__ValidGuid == null)
                {
                    __ValidGuid = new CommunityServer.RegexLibrary.ValidGuid();
                }

                return __ValidGuid;
            }
        }

        static private Regex __Extension;

        /// <summary>
        /// File extension string regex.[CommunityServer.Components.Extension].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
        static public Regex ExtensionRegex()
        {
            // Lazily constructed once under the lock, then shared.
            lock (locker)
            {
                if (__Extension == null)
                {
                    __Extension = new CommunityServer.RegexLibrary.Extension();
                }

                return __Extension;
            }
        }

		static private Regex __HtmlNestingCorrection;

        /// <summary>
        /// Correct HTML tags nesting regex.[CommunityServer.Components.HtmlNestingCorrection].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex HtmlNestingCorrectionRegex()
		{
			// Lazy, lock-guarded construction. HtmlNestingCorrectionTagRegex has its own field and
			// instance, so building one does not build the other.
			lock (locker)
			{
				if (__HtmlNestingCorrection == null)
				{
					__HtmlNestingCorrection = new CommunityServer.RegexLibrary.HtmlNestingCorrection();
				}

				return __HtmlNestingCorrection;
			}
		}

		static private Regex __HtmlNestingCorrectionTag;

        /// <summary>
        /// Correct HTML tags nesting regex for the HTML tag.[CommunityServer.Components.HtmlNestingCorrectionTag].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex HtmlNestingCorrectionTagRegex()
		{
			// Cached separately from HtmlNestingCorrection. Each field is filled only by its own
			// accessor.
			lock (locker)
			{
				if (__HtmlNestingCorrectionTag == null)
				{
					__HtmlNestingCorrectionTag = new CommunityServer.RegexLibrary.HtmlNestingCorrectionTag();
				}

				return __HtmlNestingCorrectionTag;
			}
		}

		static private Regex __HtmlScrubber;

        /// <summary>
        /// HTML scrubber regex.[CommunityServer.Components.HtmlScrubber].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex HtmlScrubberRegex()
		{
			// Lazily built and shared. A failed construction leaves the field null, so the next
			// call tries again.
			lock (locker)
			{
				if (__HtmlScrubber == null)
				{
					__HtmlScrubber = new CommunityServer.RegexLibrary.HtmlScrubber();
				}

				return __HtmlScrubber;
			}
		}

		static private Regex __JsAttribute;

		/// <summary>
		/// Javascript attribute regex.[CommunityServer.Components.JsAttribute].
		/// </summary>
		/// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex JsAttributeRegex()
		{
			// Same lazy construction under the shared lock.
			lock (locker)
			{
				if (__JsAttribute == null)
				{
					__JsAttribute = new CommunityServer.RegexLibrary.JsAttribute();
				}

				return __JsAttribute;
			}
		}

		static private Regex __XmlLineBreak;

		/// <summary>
		/// Xml line break regex.[CommunityServer.Components.XmlLineBreak].
		/// </summary>
		/// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex XmlLineBreakRegex()
		{
			// Lazily built once and returned to every caller.
			lock (locker)
			{
				if (__XmlLineBreak == null)
				{
					__XmlLineBreak = new CommunityServer.RegexLibrary.XmlLineBreak();
				}

				return __XmlLineBreak;
			}
		}

		static private Regex __FilteredCharacters;

        /// <summary>
        /// Filtered characters regex.[CommunityServer.Components.FilteredCharacters].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex FilteredCharactersRegex()
		{
			// Constructed only on first use, under the shared lock.
			lock (locker)
			{
				if (__FilteredCharacters == null)
				{
					__FilteredCharacters = new CommunityServer.RegexLibrary.FilteredCharacters();
				}

				return __FilteredCharacters;
			}
		}

        static private Regex __HtmlValidProtocols;

        /// <summary>
        /// HTML valid protocols regex.[CommunityServer.Components.HtmlValidProtocols].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
        static public Regex HtmlValidProtocolsRegex()
        {
            // This field is cached separately from the one behind ValidProtocolsRegex. Each
            // accessor fills only its own field.
            lock (locker)
            {
                if (__HtmlValidProtocols == null)
                {
                    __HtmlValidProtocols = new CommunityServer.RegexLibrary.HtmlValidProtocols();
                }

                return __HtmlValidProtocols;
            }
        }



        static private Regex __BannedCharacters;

        /// <summary>
        /// Banned characters regex.[CommunityServer.Components.BannedCharacters].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
        static public Regex BannedCharactersRegex()
        {
            // Lazily built under the shared lock and reused afterwards.
            lock (locker)
            {
                if (__BannedCharacters == null)
                {
                    __BannedCharacters = new CommunityServer.RegexLibrary.BannedCharacters();
                }

                return __BannedCharacters;
            }
        }


		static private Regex __StyleProperty;

		/// <summary>
		/// Style property regex.[CommunityServer.Components.StyleProperty].
		/// </summary>
		/// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex StylePropertyRegex()
		{
			// Lazily built. StyleValueRegex keeps its own separate cached instance.
			lock (locker)
			{
				if (__StyleProperty == null)
				{
					__StyleProperty = new CommunityServer.RegexLibrary.StyleProperty();
				}

				return __StyleProperty;
			}
		}

		static private Regex __StyleValue;

		/// <summary>
		/// Style value regex.[CommunityServer.Components.StyleValue].
		/// </summary>
		/// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex StyleValueRegex()
		{
			// Lazily built under the shared lock, independent of StylePropertyRegex.
			lock (locker)
			{
				if (__StyleValue == null)
				{
					__StyleValue = new CommunityServer.RegexLibrary.StyleValue();
				}

				return __StyleValue;
			}
		}

		static private Regex __TextPart;

        /// <summary>
        /// Text part regex.[CommunityServer.Components.TextPart].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex TextPartRegex()
		{
			// Same one-time construction under the lock.
			lock (locker)
			{
				if (__TextPart == null)
				{
					__TextPart = new CommunityServer.RegexLibrary.TextPart();
				}

				return __TextPart;
			}
		}

		static private Regex __ContainsRegexCode;

        /// <summary>
        /// Regex code for sql input strings regex.[CommunityServer.Components.ContainsRegexCode].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex ContainsRegexCodeRegex()
		{
			// Built once on demand, then shared by all callers.
			lock (locker)
			{
				if (__ContainsRegexCode == null)
				{
					__ContainsRegexCode = new CommunityServer.RegexLibrary.ContainsRegexCode();
				}

				return __ContainsRegexCode;
			}
		}

		static private Regex __BBCodes;

        /// <summary>
        /// BBCode regex.[CommunityServer.Components.BBCodes].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex BBCodesRegex()
		{
			// BBCodes, LIBBCodes, HRBBCodes and QuoteBBCodes each have their own field. Asking for
			// one does not build the others.
			lock (locker)
			{
				if (__BBCodes == null)
				{
					__BBCodes = new CommunityServer.RegexLibrary.BBCodes();
				}

				return __BBCodes;
			}
		}

		static private Regex __LIBBCodes;

        /// <summary>
        /// LIBBCode strings regex.[CommunityServer.Components.LIBBCodes].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex LIBBCodesRegex()
		{
			// Lazily constructed under the shared lock.
			lock (locker)
			{
				if (__LIBBCodes == null)
				{
					__LIBBCodes = new CommunityServer.RegexLibrary.LIBBCodes();
				}

				return __LIBBCodes;
			}
		}

		static private Regex __HRBBCodes;

        /// <summary>
        /// HRBBCode strings regex.[CommunityServer.Components.HRBBCodes].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex HRBBCodesRegex()
		{
			// Lazily constructed under the shared lock.
			lock (locker)
			{
				if (__HRBBCodes == null)
				{
					__HRBBCodes = new CommunityServer.RegexLibrary.HRBBCodes();
				}

				return __HRBBCodes;
			}
		}

		static private Regex __QuoteBBCodes;

        /// <summary>
        /// Quote BBCode strings regex.[CommunityServer.Components.QuoteBBCodes].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex QuoteBBCodesRegex()
		{
			// Lazily constructed under the shared lock.
			lock (locker)
			{
				if (__QuoteBBCodes == null)
				{
					__QuoteBBCodes = new CommunityServer.RegexLibrary.QuoteBBCodes();
				}

				return __QuoteBBCodes;
			}
		}

		static private Regex __WWWStatus;

        /// <summary>
        /// WWW status string regex.[CommunityServer.Components.WWWStatus].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex WWWStatusRegex()
		{
			// Cached separately from NoWWWStatusRegex. Each is built on its own first call.
			lock (locker)
			{
				if (__WWWStatus == null)
				{
					__WWWStatus = new CommunityServer.RegexLibrary.WWWStatus();
				}

				return __WWWStatus;
			}
		}

		static private Regex __NoWWWStatus;

        /// <summary>
        /// No WWW status string regex.[CommunityServer.Components.NoWWWStatus].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex NoWWWStatusRegex()
		{
			// Lazily constructed under the shared lock.
			lock (locker)
			{
				if (__NoWWWStatus == null)
				{
					__NoWWWStatus = new CommunityServer.RegexLibrary.NoWWWStatus();
				}

				return __NoWWWStatus;
			}
		}



		static private Regex __BlipTvFileViewerRssUrl;

        /// <summary>
        /// Blip.tv file viewer rss url regex.[CommunityServer.Components.BlipTvFileViewerRssUrl].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex BlipTvFileViewerRssUrlRegex()
		{
			// Each of the three BlipTvFileViewer accessors caches its own instance.
			lock (locker)
			{
				if (__BlipTvFileViewerRssUrl == null)
				{
					__BlipTvFileViewerRssUrl = new CommunityServer.RegexLibrary.BlipTvFileViewerRssUrl();
				}

				return __BlipTvFileViewerRssUrl;
			}
		}

		static private Regex __BlipTvFileViewerPostId;

        /// <summary>
        /// Blip.tv file viewer post id regex.[CommunityServer.Components.BlipTvFileViewerPostId].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex BlipTvFileViewerPostIdRegex()
		{
			// Lazily constructed under the shared lock.
			lock (locker)
			{
				if (__BlipTvFileViewerPostId == null)
				{
					__BlipTvFileViewerPostId = new CommunityServer.RegexLibrary.BlipTvFileViewerPostId();
				}

				return __BlipTvFileViewerPostId;
			}
		}

		static private Regex __BlipTvFileViewerPageId;

        /// <summary>
        /// Blip.tv file viewer page id regex.[CommunityServer.Components.BlipTvFileViewerPageId].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex BlipTvFileViewerPageIdRegex()
		{
			// Lazily constructed under the shared lock.
			lock (locker)
			{
				if (__BlipTvFileViewerPageId == null)
				{
					__BlipTvFileViewerPageId = new CommunityServer.RegexLibrary.BlipTvFileViewerPageId();
				}

				return __BlipTvFileViewerPageId;
			}
		}


		static private Regex __ClipShackFileViewerId;

        /// <summary>
        /// ClipShack file viewer id regex.[CommunityServer.Components.ClipShackFileViewerId].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex ClipShackFileViewerIdRegex()
		{
			// Same lazy construction under the lock. This and the other media embed patterns below
			// share this shape.
			lock (locker)
			{
				if (__ClipShackFileViewerId == null)
				{
					__ClipShackFileViewerId = new CommunityServer.RegexLibrary.ClipShackFileViewerId();
				}

				return __ClipShackFileViewerId;
			}
		}


		static private Regex __DailyMotionViewerId;

        /// <summary>
        /// DailyMotion viewer id regex.[CommunityServer.Components.DailyMotionViewerId].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex DailyMotionViewerIdRegex()
		{
			// Lazily constructed under the shared lock.
			lock (locker)
			{
				if (__DailyMotionViewerId == null)
				{
					__DailyMotionViewerId = new CommunityServer.RegexLibrary.DailyMotionViewerId();
				}

				return __DailyMotionViewerId;
			}
		}


		static private Regex __GoFishFileViewerId;

        /// <summary>
        /// GoFish file viewer id regex.[CommunityServer.Components.GoFishFileViewerId].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex GoFishFileViewerIdRegex()
		{
			// Lazily constructed under the shared lock.
			lock (locker)
			{
				if (__GoFishFileViewerId == null)
				{
					__GoFishFileViewerId = new CommunityServer.RegexLibrary.GoFishFileViewerId();
				}

				return __GoFishFileViewerId;
			}
		}


		static private Regex __GoogleVideoFileViewer;

        /// <summary>
        /// Google Video file viewer regex.[CommunityServer.Components.GoogleVideoFileViewer].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex GoogleVideoFileViewerRegex()
		{
			// Lazily constructed under the shared lock.
			lock (locker)
			{
				if (__GoogleVideoFileViewer == null)
				{
					__GoogleVideoFileViewer = new CommunityServer.RegexLibrary.GoogleVideoFileViewer();
				}

				return __GoogleVideoFileViewer;
			}
		}


		static private Regex __JavascriptScriptTag;

        /// <summary>
        /// Javascript script tag regex.[CommunityServer.Components.JavascriptScriptTag].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex JavascriptScriptTagRegex()
		{
			// Paired with JavascriptSrcAttributeRegex, which keeps its own cached instance.
			lock (locker)
			{
				if (__JavascriptScriptTag == null)
				{
					__JavascriptScriptTag = new CommunityServer.RegexLibrary.JavascriptScriptTag();
				}

				return __JavascriptScriptTag;
			}
		}


		static private Regex __JavascriptSrcAttribute;

        /// <summary>
        /// Javascript src attribute regex.[CommunityServer.Components.JavascriptSrcAttribute].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex JavascriptSrcAttributeRegex()
		{
			// Lazily constructed under the shared lock.
			lock (locker)
			{
				if (__JavascriptSrcAttribute == null)
				{
					__JavascriptSrcAttribute = new CommunityServer.RegexLibrary.JavascriptSrcAttribute();
				}

				return __JavascriptSrcAttribute;
			}
		}


		static private Regex __LinkStyleTag;

        /// <summary>
        /// Stylesheet script tag regex.[CommunityServer.Components.LinkStyleTag].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex LinkStyleTagRegex()
		{
			// Paired with LinkMediaAttributeRegex. Each field is filled only by its own accessor.
			lock (locker)
			{
				if (__LinkStyleTag == null)
				{
					__LinkStyleTag = new CommunityServer.RegexLibrary.LinkStyleTag();
				}

				return __LinkStyleTag;
			}
		}

		static private Regex __LinkMediaAttribute;

        /// <summary>
        /// Stylesheet media attribute regex.[CommunityServer.Components.LinkMediaAttribute].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex LinkMediaAttributeRegex()
		{
			// Lazily constructed under the shared lock.
			lock (locker)
			{
				if (__LinkMediaAttribute == null)
				{
					__LinkMediaAttribute = new CommunityServer.RegexLibrary.LinkMediaAttribute();
				}

				return __LinkMediaAttribute;
			}
		}


		static private Regex __MySpaceTVFileViewer;

        /// <summary>
        /// MySpaceTV file viewer regex.[CommunityServer.Components.MySpaceTVFileViewer].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex MySpaceTVFileViewerRegex()
		{
			// Lazily constructed under the shared lock.
			lock (locker)
			{
				if (__MySpaceTVFileViewer == null)
				{
					__MySpaceTVFileViewer = new CommunityServer.RegexLibrary.MySpaceTVFileViewer();
				}

				return __MySpaceTVFileViewer;
			}
		}


		static private Regex __RevverFileViewer;

        /// <summary>
        /// Revver file viewer regex.[CommunityServer.Components.RevverFileViewer].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex RevverFileViewerRegex()
		{
			// Lazily constructed under the shared lock.
			lock (locker)
			{
				if (__RevverFileViewer == null)
				{
					__RevverFileViewer = new CommunityServer.RegexLibrary.RevverFileViewer();
				}

				return __RevverFileViewer;
			}
		}



		static private Regex __SoapBoxFileViewer;

        /// <summary>
        /// SoapBox file viewer regex.[CommunityServer.Components.SoapBoxFileViewer].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex SoapBoxFileViewerRegex()
		{
			// Lazily constructed under the shared lock.
			lock (locker)
			{
				if (__SoapBoxFileViewer == null)
				{
					__SoapBoxFileViewer = new CommunityServer.RegexLibrary.SoapBoxFileViewer();
				}

				return __SoapBoxFileViewer;
			}
		}


		static private Regex __VeohFileViewer;

        /// <summary>
        /// Veoh file viewer regex.[CommunityServer.Components.VeohFileViewer].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex VeohFileViewerRegex()
		{
			// Lazily constructed under the shared lock.
			lock (locker)
			{
				if (__VeohFileViewer == null)
				{
					__VeohFileViewer = new CommunityServer.RegexLibrary.VeohFileViewer();
				}

				return __VeohFileViewer;
			}
		}


		static private Regex __VimeoFileViewer;

        /// <summary>
        /// Vimeo file viewer regex.[CommunityServer.Components.VimeoFileViewer].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex VimeoFileViewerRegex()
		{
			// Lazily constructed under the shared lock.
			lock (locker)
			{
				if (__VimeoFileViewer == null)
				{
					__VimeoFileViewer = new CommunityServer.RegexLibrary.VimeoFileViewer();
				}

				return __VimeoFileViewer;
			}
		}


		static private Regex __YahooVideoFileViewerVID;

        /// <summary>
        /// Yahoo Video file viewer vid regex.[CommunityServer.Components.YahooVideoFileViewerVID].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex YahooVideoFileViewerVIDRegex()
		{
			// YahooVideoFileViewerVID and YahooVideoFileViewerID are two separate cached
			// instances. Their names differ only in letter case.
			lock (locker)
			{
				if (__YahooVideoFileViewerVID == null)
				{
					__YahooVideoFileViewerVID = new CommunityServer.RegexLibrary.YahooVideoFileViewerVID();
				}

				return __YahooVideoFileViewerVID;
			}
		}

		static private Regex __YahooVideoFileViewerID;

        /// <summary>
        /// Yahoo Video file viewer id regex.[CommunityServer.Components.YahooVideoFileViewerID].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex YahooVideoFileViewerIDRegex()
		{
			// Lazily constructed under the shared lock.
			lock (locker)
			{
				if (__YahooVideoFileViewerID == null)
				{
					__YahooVideoFileViewerID = new CommunityServer.RegexLibrary.YahooVideoFileViewerID();
				}

				return __YahooVideoFileViewerID;
			}
		}



		static private Regex __YouTubeFileViewer;

        /// <summary>
        /// YouTube file viewer regex.[CommunityServer.Components.YouTubeFileViewer].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex YouTubeFileViewerRegex()
		{
			// Lazily constructed under the shared lock.
			lock (locker)
			{
				if (__YouTubeFileViewer == null)
				{
					__YouTubeFileViewer = new CommunityServer.RegexLibrary.YouTubeFileViewer();
				}

				return __YouTubeFileViewer;
			}
		}




		static private Regex __HyperLinkAdapterAutomaticID;

        /// <summary>
        /// HyperLink adapter automatic ID regex.[CommunityServer.Components.HyperLinkAdapterAutomaticID].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex HyperLinkAdapterAutomaticIDRegex()
		{
			// Lazily constructed under the shared lock.
			lock (locker)
			{
				if (__HyperLinkAdapterAutomaticID == null)
				{
					__HyperLinkAdapterAutomaticID = new CommunityServer.RegexLibrary.HyperLinkAdapterAutomaticID();
				}

				return __HyperLinkAdapterAutomaticID;
			}
		}


		static private Regex __ContainsHtml;

        /// <summary>
        /// HTML contents regex.[CommunityServer.Components.ContainsHtml].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex ContainsHtmlRegex()
		{
			// Lazily constructed under the shared lock.
			lock (locker)
			{
				if (__ContainsHtml == null)
				{
					__ContainsHtml = new CommunityServer.RegexLibrary.ContainsHtml();
				}

				return __ContainsHtml;
			}
		}

		static private Regex __WhitespaceHtml;

        /// <summary>
        /// Whitespace for empty HTML tags regex.[CommunityServer.Components.WhitespaceHtml].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		static public Regex WhitespaceHtmlRegex()
		{
			// Lazily constructed under the shared lock.
			lock (locker)
			{
				if (__WhitespaceHtml == null)
				{
					__WhitespaceHtml = new CommunityServer.RegexLibrary.WhitespaceHtml();
				}

				return __WhitespaceHtml;
			}
		}

        static private Regex __GoogleGadget;

        /// <summary>
        /// Returns the shared GoogleGadget instance, built on first call under the class-wide lock.
        /// </summary>
        public static Regex GoogleGadgetRegex()
        {
            lock (locker)
            {
                if (__GoogleGadget == null)
                {
                    __GoogleGadget = new CommunityServer.RegexLibrary.GoogleGadget();
                }

                return __GoogleGadget;
            }
        }


        static private Regex __RemoveComments;

        /// <summary>
        /// Returns the shared RemoveComments instance, built on first call under the class-wide
        /// lock.
        /// </summary>
        public static Regex RemoveCommentsRegex()
        {
            lock (locker)
            {
                if (__RemoveComments == null)
                {
                    __RemoveComments = new CommunityServer.RegexLibrary.RemoveComments();
                }

                return __RemoveComments;
            }
        }


        static private Regex __SpringWidgets;

        /// <summary>
        /// Returns the shared SpringWidgets instance, built on first call under the class-wide
        /// lock.
        /// </summary>
        public static Regex SpringWidgetsRegex()
        {
            lock (locker)
            {
                if (__SpringWidgets == null)
                {
                    __SpringWidgets = new CommunityServer.RegexLibrary.SpringWidgets();
                }

                return __SpringWidgets;
            }
        }


        static private Regex __WidgetBoxScript;

        /// <summary>
        /// Returns the shared WidgetBoxScript instance. It is cached apart from WidgetBoxObject.
        /// </summary>
        public static Regex WidgetBoxScriptRegex()
        {
            lock (locker)
            {
                if (__WidgetBoxScript == null)
                {
                    __WidgetBoxScript = new CommunityServer.RegexLibrary.WidgetBoxScript();
                }

                return __WidgetBoxScript;
            }
        }


        static private Regex __WidgetBoxObject;

        /// <summary>
        /// Returns the shared WidgetBoxObject instance, built on first call under the class-wide
        /// lock.
        /// </summary>
        public static Regex WidgetBoxObjectRegex()
        {
            lock (locker)
            {
                if (__WidgetBoxObject == null)
                {
                    __WidgetBoxObject = new CommunityServer.RegexLibrary.WidgetBoxObject();
                }

                return __WidgetBoxObject;
            }
        }

		static private Regex __SqlGeneratorSearch;

        /// <summary>
        /// Sql generator search string regex.[CommunityServer.Components.SqlGeneratorSearch].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex SqlGeneratorSearchRegex()
		{
			lock (locker)
			{
				if (__SqlGeneratorSearch == null)
				{
					// The short RegexLibrary name resolves through the enclosing CommunityServer
					// namespace. From here on the accessors use this form rather than the fully
					// qualified one.
					__SqlGeneratorSearch = new RegexLibrary.SqlGeneratorSearch();
				}

				return __SqlGeneratorSearch;
			}
		}

		static private Regex __SearchSpace;

        /// <summary>
        /// Search space regex.[CommunityServer.Components.SearchSpace].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex SearchSpaceRegex()
		{
			lock (locker)
			{
				if (__SearchSpace == null)
				{
					__SearchSpace = new RegexLibrary.SearchSpace();
				}

				return __SearchSpace;
			}
		}

		static private Regex __Collapse01;

        /// <summary>
        /// Collapse whitespace regex.[CommunityServer.Components.Collapse01].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex Collapse01Regex()
		{
			// Collapse01, Collapse02 and Collapse03 are separate cached instances. Each is built
			// only when its own accessor is called.
			lock (locker)
			{
				if (__Collapse01 == null)
				{
					__Collapse01 = new RegexLibrary.Collapse01();
				}

				return __Collapse01;
			}
		}

		static private Regex __Collapse02;

        /// <summary>
        /// Collapse whitespace regex.[CommunityServer.Components.Collapse02].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex Collapse02Regex()
		{
			lock (locker)
			{
				if (__Collapse02 == null)
				{
					__Collapse02 = new RegexLibrary.Collapse02();
				}

				return __Collapse02;
			}
		}

		static private Regex __Collapse03;

        /// <summary>
        /// Collapse whitespace regex.[CommunityServer.Components.Collapse03].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex Collapse03Regex()
		{
			lock (locker)
			{
				if (__Collapse03 == null)
				{
					__Collapse03 = new RegexLibrary.Collapse03();
				}

				return __Collapse03;
			}
		}

		static private Regex __EmailFormat;

        /// <summary>
        /// Email format regex.[CommunityServer.Components.EmailFormat].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex EmailFormatRegex()
		{
			// Lazily built. EmailRegex, Email02Regex, Email03Regex and this accessor each keep a
			// distinct instance.
			lock (locker)
			{
				if (__EmailFormat == null)
				{
					__EmailFormat = new RegexLibrary.EmailFormat();
				}

				return __EmailFormat;
			}
		}

		static private Regex __EmailFindLinefeed;

        /// <summary>
        /// Email find linefeed regex.[CommunityServer.Components.EmailFindLinefeed].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex EmailFindLinefeedRegex()
		{
			lock (locker)
			{
				if (__EmailFindLinefeed == null)
				{
					__EmailFindLinefeed = new RegexLibrary.EmailFindLinefeed();
				}

				return __EmailFindLinefeed;
			}
		}

		static private Regex __Email02;

        /// <summary>
        /// Email format regex.[CommunityServer.Components.Email02].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex Email02Regex()
		{
			lock (locker)
			{
				if (__Email02 == null)
				{
					__Email02 = new RegexLibrary.Email02();
				}

				return __Email02;
			}
		}

		static private Regex __Email03;

        /// <summary>
        /// Email format regex.[CommunityServer.Components.Email03].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex Email03Regex()
		{
			lock (locker)
			{
				if (__Email03 == null)
				{
					__Email03 = new RegexLibrary.Email03();
				}

				return __Email03;
			}
		}

		static private Regex __ForumEmails;

		/// <summary>
		/// Forum emails regex.[CommunityServer.Components.ForumEmails].
		/// </summary>
		/// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex ForumEmailsRegex()
		{
			// Lazily constructed under the shared lock.
			lock (locker)
			{
				if (__ForumEmails == null)
				{
					__ForumEmails = new RegexLibrary.ForumEmails();
				}

				return __ForumEmails;
			}
		}


		static private Regex __BadExtensionCharacters;

        /// <summary>
        /// Email format bad extension regex.[CommunityServer.Components.BadExtensionCharacters].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex BadExtensionCharactersRegex()
		{
			lock (locker)
			{
				if (__BadExtensionCharacters == null)
				{
					__BadExtensionCharacters = new RegexLibrary.BadExtensionCharacters();
				}

				return __BadExtensionCharacters;
			}
		}


		static private Regex __JainrainOpenIdProvider;

        /// <summary>
        /// Jainrain OpenId provider regex.[CommunityServer.Components.JainrainOpenIdProvider].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex JainrainOpenIdProviderRegex()
		{
			lock (locker)
			{
				if (__JainrainOpenIdProvider == null)
				{
					__JainrainOpenIdProvider = new RegexLibrary.JainrainOpenIdProvider();
				}

				return __JainrainOpenIdProvider;
			}
		}

		static private Regex __AnnouncementFeedStripHtml;

        /// <summary>
        /// Announcement feed strip HTML regex.[CommunityServer.Components.AnnouncementFeedStripHtml].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex AnnouncementFeedStripHtmlRegex()
		{
			lock (locker)
			{
				if (__AnnouncementFeedStripHtml == null)
				{
					__AnnouncementFeedStripHtml = new RegexLibrary.AnnouncementFeedStripHtml();
				}

				return __AnnouncementFeedStripHtml;
			}
		}

		static private Regex __Pager;

        /// <summary>
        /// Pager regex.[CommunityServer.Components.Pager].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex PagerRegex()
		{
			lock (locker)
			{
				if (__Pager == null)
				{
					__Pager = new RegexLibrary.Pager();
				}

				return __Pager;
			}
		}

        static private Regex __ExceptionsReport;
        
        /// <summary>
        /// Returns the shared ExceptionsReport instance, built on first call under the class-wide
        /// lock.
        /// </summary>
        public static Regex ExceptionsReportRegex()
        {
	        lock ( locker )
	        {
		        if ( __ExceptionsReport == null )
		        {
			        __ExceptionsReport = new RegexLibrary.ExceptionsReport();
		        }
		        
		        return __ExceptionsReport;
	        }
        }

        static private Regex __IisConfig;

        /// <summary>
        /// IIS config regex.[CommunityServer.Components.IisConfig].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex IisConfigRegex()
		{
			lock (locker)
			{
				if (__IisConfig == null)
				{
					__IisConfig = new RegexLibrary.IisConfig();
				}

				return __IisConfig;
			}
		}

		static private Regex __PathComponentTextToEscape;

        /// <summary>
        /// Path component text to escape regex.[CommunityServer.Components.PathComponentTextToEscape].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex PathComponentTextToEscapeRegex()
		{
			// The escape and unescape patterns for path and file components are four independent
			// cached instances.
			lock (locker)
			{
				if (__PathComponentTextToEscape == null)
				{
					__PathComponentTextToEscape = new RegexLibrary.PathComponentTextToEscape();
				}

				return __PathComponentTextToEscape;
			}
		}

		static private Regex __PathComponentTextToUnescape;

        /// <summary>
        /// Path component text to unescape regex.[CommunityServer.Components.PathComponentTextToUnescape].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex PathComponentTextToUnescapeRegex()
		{
			lock (locker)
			{
				if (__PathComponentTextToUnescape == null)
				{
					__PathComponentTextToUnescape = new RegexLibrary.PathComponentTextToUnescape();
				}

				return __PathComponentTextToUnescape;
			}
		}

		static private Regex __FileComponentTextToEscape;

        /// <summary>
        /// File component text to escape regex.[CommunityServer.Components.FileComponentTextToEscape].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex FileComponentTextToEscapeRegex()
		{
			lock (locker)
			{
				if (__FileComponentTextToEscape == null)
				{
					__FileComponentTextToEscape = new RegexLibrary.FileComponentTextToEscape();
				}

				return __FileComponentTextToEscape;
			}
		}

		static private Regex __FileComponentTextToUnescape;

        /// <summary>
        /// File component text to unescape regex.[CommunityServer.Components.FileComponentTextToUnescape].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex FileComponentTextToUnescapeRegex()
		{
			lock (locker)
			{
				if (__FileComponentTextToUnescape == null)
				{
					__FileComponentTextToUnescape = new RegexLibrary.FileComponentTextToUnescape();
				}

				return __FileComponentTextToUnescape;
			}
		}

		static private Regex __EscapePeriod;

        /// <summary>
        /// File component/path component escape period regex.[CommunityServer.Components.EscapePeriod].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex EscapePeriodRegex()
		{
			lock (locker)
			{
				if (__EscapePeriod == null)
				{
					// Lazily constructed under the shared lock.
					__EscapePeriod = new RegexLibrary.EscapePeriod();
				}

				return __EscapePeriod;
			}
		}

		static private Regex __StrayAmpRegex;

        /// <summary>
        /// Strip the amp (&amp;) regex.[CommunityServer.Components.StrayAmpRegex].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex StrayAmpRegexRegex()
		{
			lock (locker)
			{
				if (__StrayAmpRegex == null)
				{
					// The type and accessor names both end in Regex, which gives the doubled name
					// StrayAmpRegexRegex. Callers use it as it stands.
					__StrayAmpRegex = new RegexLibrary.StrayAmpRegex();
				}

				return __StrayAmpRegex;
			}
		}



		static private Regex __QuoteEmail01;
        
        /// <summary>
        /// Quoted e-mail text regex.[CommunityServer.Components.QuoteEmail01].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex QuoteEmail01Regex()
		{
			// QuoteEmail01 through QuoteEmail07 each cache their own instance. None is built until
			// its own accessor is called.
			lock (locker)
			{
				if (__QuoteEmail01 == null)
				{
					__QuoteEmail01 = new RegexLibrary.QuoteEmail01();
				}
				
				return __QuoteEmail01;
			}
		}
		
		static private Regex __QuoteEmail02;
        
        /// <summary>
        /// Quoted e-mail text regex.[CommunityServer.Components.QuoteEmail02].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex QuoteEmail02Regex()
		{
			lock (locker)
			{
				if (__QuoteEmail02 == null)
				{
					__QuoteEmail02 = new RegexLibrary.QuoteEmail02();
				}
				
				return __QuoteEmail02;
			}
		}
		
		static private Regex __QuoteEmail03;
        
        /// <summary>
        /// Quoted e-mail text regex.[CommunityServer.Components.QuoteEmail03].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex QuoteEmail03Regex()
		{
			lock (locker)
			{
				if (__QuoteEmail03 == null)
				{
					__QuoteEmail03 = new RegexLibrary.QuoteEmail03();
				}
				
				return __QuoteEmail03;
			}
		}
		
		static private Regex __QuoteEmail04;
        
        /// <summary>
        /// Quoted e-mail text regex.[CommunityServer.Components.QuoteEmail04].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex QuoteEmail04Regex()
		{
			lock (locker)
			{
				if (__QuoteEmail04 == null)
				{
					__QuoteEmail04 = new RegexLibrary.QuoteEmail04();
				}
				
				return __QuoteEmail04;
			}
		}
		
		static private Regex __QuoteEmail05;
        
        /// <summary>
        /// Quoted e-mail text regex (Microsoft Outlook).[CommunityServer.Components.QuoteEmail05].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex QuoteEmail05Regex()
		{
			lock (locker)
			{
				if (__QuoteEmail05 == null)
				{
					__QuoteEmail05 = new RegexLibrary.QuoteEmail05();
				}
				
				return __QuoteEmail05;
			}
		}
		
		static private Regex __QuoteEmail06;
        
        /// <summary>
        /// Quoted e-mail text regex.[CommunityServer.Components.QuoteEmail06].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex QuoteEmail06Regex()
		{
			lock (locker)
			{
				if (__QuoteEmail06 == null)
				{
					__QuoteEmail06 = new RegexLibrary.QuoteEmail06();
				}
				
				return __QuoteEmail06;
			}
		}
		
		static private Regex __QuoteEmail07;
        
        /// <summary>
        /// Quoted e-mail text regex.[CommunityServer.Components.QuoteEmail07].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex QuoteEmail07Regex()
		{
			lock (locker)
			{
				if (__QuoteEmail07 == null)
				{
					__QuoteEmail07 = new RegexLibrary.QuoteEmail07();
				}
				
				return __QuoteEmail07;
			}
		}
		
		static private Regex __Excerpt;
        
        /// <summary>
        /// Excerpt regex.[CommunityServer.Components.Excerpt].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex ExcerptRegex()
		{
			lock (locker)
			{
				if (__Excerpt == null)
				{
					__Excerpt = new RegexLibrary.Excerpt();
				}
				
				return __Excerpt;
			}
		}

		static private Regex __TextToParagraphStart;

        /// <summary>
        /// Text to single HTML paragraph encode p start regex.[CommunityServer.Components.TextToParagraphStart].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex TextToParagraphStartRegex()
		{
			// TextToParagraphStart and TextToParagraphEnd are cached separately.
			lock (locker)
			{
				if (__TextToParagraphStart == null)
				{
					__TextToParagraphStart = new RegexLibrary.TextToParagraphStart();
				}

				return __TextToParagraphStart;
			}
		}

		static private Regex __TextToParagraphEnd;

        /// <summary>
        /// Text to single HTML paragraph encode p end regex.[CommunityServer.Components.TextToParagraphEnd].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex TextToParagraphEndRegex()
		{
			lock (locker)
			{
				if (__TextToParagraphEnd == null)
				{
					__TextToParagraphEnd = new RegexLibrary.TextToParagraphEnd();
				}

				return __TextToParagraphEnd;
			}
		}

		static private Regex __ConvertLocalHref;

        /// <summary>
        /// Convert relative local href url paths regex.[CommunityServer.Components.ConvertLocalHref].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex ConvertLocalHrefRegex()
		{
			lock (locker)
			{
				if (__ConvertLocalHref == null)
				{
					__ConvertLocalHref = new RegexLibrary.ConvertLocalHref();
				}

				return __ConvertLocalHref;
			}
		}

		static private Regex __ConvertLocalSrc;

        /// <summary>
        /// Convert relative local image src url paths regex.[CommunityServer.Components.ConvertLocalSrc].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex ConvertLocalSrcRegex()
		{
			lock (locker)
			{
				if (__ConvertLocalSrc == null)
				{
					__ConvertLocalSrc = new RegexLibrary.ConvertLocalSrc();
				}

				return __ConvertLocalSrc;
			}
		}

		static private Regex __FormatIRC01;

        /// <summary>
        /// Format IRC text.encode the regex . \n -&gt; \n.
        /// [CommunityServer.Components.FormatIRC01].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex FormatIRC01Regex()
		{
			// FormatIRC01 and FormatIRC02 are cached separately.
			lock (locker)
			{
				if (__FormatIRC01 == null)
				{
					__FormatIRC01 = new RegexLibrary.FormatIRC01();
				}

				return __FormatIRC01;
			}
		}

		static private Regex __FormatIRC02;

        /// <summary>
        /// Format IRC text.decode the regex. \n -&gt; \n.
        /// [CommunityServer.Components.FormatIRC02].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex FormatIRC02Regex()
		{
			lock (locker)
			{
				if (__FormatIRC02 == null)
				{
					__FormatIRC02 = new RegexLibrary.FormatIRC02();
				}

				return __FormatIRC02;
			}
		}

		static private Regex __UnHtmlEncodeQuote;

        /// <summary>
        /// Fix for CS HtmlEncode() error. Creates correctly quoted strings.[CommunityServer.Components.UnHtmlEncodeQuote].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex UnHtmlEncodeQuoteRegex()
		{
			// The UnHtmlEncode patterns are three separate cached instances.
			lock (locker)
			{
				if (__UnHtmlEncodeQuote == null)
				{
					__UnHtmlEncodeQuote = new RegexLibrary.UnHtmlEncodeQuote();
				}

				return __UnHtmlEncodeQuote;
			}
		}

		static private Regex __UnHtmlEncodeLT;

        /// <summary>
        /// Fix for CS HtmlEncode() error. Makes more sense to not render &#039; outside tags.
        /// Note: this will also convert &#039; inside a tag.
        /// [CommunityServer.Components.UnHtmlEncodeLT].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex UnHtmlEncodeLTRegex()
		{
			lock (locker)
			{
				if (__UnHtmlEncodeLT == null)
				{
					__UnHtmlEncodeLT = new RegexLibrary.UnHtmlEncodeLT();
				}

				return __UnHtmlEncodeLT;
			}
		}

		static private Regex __UnHtmlEncodeGT;

        /// <summary>
        /// Fix for CS HtmlEncode() error. Makes more sense to convert newlines first.
        /// [CommunityServer.Components.UnHtmlEncodeGT].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex UnHtmlEncodeGTRegex()
		{
			lock (locker)
			{
				if (__UnHtmlEncodeGT == null)
				{
					__UnHtmlEncodeGT = new RegexLibrary.UnHtmlEncodeGT();
				}

				return __UnHtmlEncodeGT;
			}
		}

		static private Regex __CleanSearchTermsW;

        /// <summary>
        /// Search regex.[CommunityServer.Components.CleanSearchTermsW].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex CleanSearchTermsWRegex()
		{
			// The three CleanSearchTerms patterns are cached separately.
			lock (locker)
			{
				if (__CleanSearchTermsW == null)
				{
					__CleanSearchTermsW = new RegexLibrary.CleanSearchTermsW();
				}

				return __CleanSearchTermsW;
			}
		}

		static private Regex __CleanSearchTermsOR;

        /// <summary>
        /// Search regex.[CommunityServer.Components.CleanSearchTermsOR].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex CleanSearchTermsORRegex()
		{
			lock (locker)
			{
				if (__CleanSearchTermsOR == null)
				{
					__CleanSearchTermsOR = new RegexLibrary.CleanSearchTermsOR();
				}

				return __CleanSearchTermsOR;
			}
		}

		static private Regex __CleanSearchTermsAND;

        /// <summary>
        /// Search regex.[CommunityServer.Components.CleanSearchTermsAND].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex CleanSearchTermsANDRegex()
		{
			lock (locker)
			{
				if (__CleanSearchTermsAND == null)
				{
					__CleanSearchTermsAND = new RegexLibrary.CleanSearchTermsAND();
				}

				return __CleanSearchTermsAND;
			}
		}

		static private Regex __WeblogPostName;

        /// <summary>
        /// Post name regex.[CommunityServer.Components.WeblogPostName].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex WeblogPostNameRegex()
		{
			lock (locker)
			{
				if (__WeblogPostName == null)
				{
					__WeblogPostName = new RegexLibrary.WeblogPostName();
				}

				return __WeblogPostName;
			}
		}

		static private Regex __TrackbackGetLinks;

        /// <summary>
        /// Trackback get links regex.[CommunityServer.Components.TrackbackGetLinks].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex TrackbackGetLinksRegex()
		{
			lock (locker)
			{
				if (__TrackbackGetLinks == null)
				{
					__TrackbackGetLinks = new RegexLibrary.TrackbackGetLinks();
				}

				return __TrackbackGetLinks;
			}
		}

		static private Regex __TrackbackHeader;

        /// <summary>
        /// Trackback header regex.
        /// [CommunityServer.Components.TrackbackHeader].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex TrackbackHeaderRegex()
		{
			// TrackbackHeader and PingbackHeader are independent cached instances.
			lock (locker)
			{
				if (__TrackbackHeader == null)
				{
					__TrackbackHeader = new RegexLibrary.TrackbackHeader();
				}

				return __TrackbackHeader;
			}
		}

		static private Regex __PingbackHeader;

        /// <summary>
        /// Pingback header regex.
        /// [CommunityServer.Components.PingbackHeader].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex PingbackHeaderRegex()
		{
			lock (locker)
			{
				if (__PingbackHeader == null)
				{
					__PingbackHeader = new RegexLibrary.PingbackHeader();
				}

				return __PingbackHeader;
			}
		}

		static private Regex __SafeFeedback;

        /// <summary>
        /// Safe feedback.[CommunityServer.Components.SafeFeedback].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex SafeFeedbackRegex()
		{
			lock (locker)
			{
				if (__SafeFeedback == null)
				{
					__SafeFeedback = new RegexLibrary.SafeFeedback();
				}

				return __SafeFeedback;
			}
		}

		static private Regex __FormattedKey;

        /// <summary>
        /// Make key format.[CommunityServer.Components.FormattedKey].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex FormattedKeyRegex()
		{
			lock (locker)
			{
				if (__FormattedKey == null)
				{
					__FormattedKey = new RegexLibrary.FormattedKey();
				}

				return __FormattedKey;
			}
		}

		static private Regex __ScriptBlockTagStart01;

        /// <summary>
        /// Detects the first part of a script block and specific tag name.[CommunityServer.Components.ScriptBlockTagStart01].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex ScriptBlockTagStart01Regex()
		{
			// The ScriptBlockTag start and end patterns are cached separately. Each is built on
			// its own first call.
			lock (locker)
			{
				if (__ScriptBlockTagStart01 == null)
				{
					__ScriptBlockTagStart01 = new RegexLibrary.ScriptBlockTagStart01();
				}

				return __ScriptBlockTagStart01;
			}
		}

		static private Regex __ScriptBlockTagStart02;

        /// <summary>
        /// Detects the second part of a script block, that is looking for the opening &gt;.[CommunityServer.Components.ScriptBlockTagStart02].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex ScriptBlockTagStart02Regex()
		{
			lock (locker)
			{
				if (__ScriptBlockTagStart02 == null)
				{
					__ScriptBlockTagStart02 = new RegexLibrary.ScriptBlockTagStart02();
				}

				return __ScriptBlockTagStart02;
			}
		}

		static private Regex __ScriptBlockTagEnd;

        /// <summary>
        /// Detects the 3rd part of a script block, which is the closing tag.[CommunityServer.Components.ScriptBlockTagEnd].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex ScriptBlockTagEndRegex()
		{
			lock (locker)
			{
				if (__ScriptBlockTagEnd == null)
				{
					__ScriptBlockTagEnd = new RegexLibrary.ScriptBlockTagEnd();
				}

				return __ScriptBlockTagEnd;
			}
		}

		static private Regex __MultilineTagStart;

        /// <summary>
        /// Detects the 1st part of a multiline element tag block, that is looking for a start with &lt;.
        /// </summary>
        /// <example>Example: &lt;element attribute=&quot;value&quot; /&gt;.</example>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex MultilineTagStartRegex()
		{
			// MultilineTagStart and MultilineTagEnd are cached separately.
			lock (locker)
			{
				if (__MultilineTagStart == null)
				{
					__MultilineTagStart = new RegexLibrary.MultilineTagStart();
				}

				return __MultilineTagStart;
			}
		}

		static private Regex __MultilineTagEnd;

        /// <summary>
        /// Detects the 2nd part of a multiline element tag block, that is looking for the closing slash.
        /// </summary>
        /// <example>Example: &lt;element attribute=&quot;value&quot; /&gt;.</example>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex MultilineTagEndRegex()
		{
			lock (locker)
			{
				if (__MultilineTagEnd == null)
				{
					__MultilineTagEnd = new RegexLibrary.MultilineTagEnd();
				}

				return __MultilineTagEnd;
			}
		}

		static private Regex __SourceLanguage01;

        /// <summary>
        /// Get language from code source tag.[CommunityServer.Components.SourceLanguage01].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex SourceLanguage01Regex()
		{
			// The three SourceLanguage patterns are independent cached instances.
			lock (locker)
			{
				if (__SourceLanguage01 == null)
				{
					__SourceLanguage01 = new RegexLibrary.SourceLanguage01();
				}

				return __SourceLanguage01;
			}
		}

        static private Regex __SourceLanguage02;

        /// <summary>
        /// Get language from code source tag.[CommunityServer.Components.SourceLanguage02].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex SourceLanguage02Regex()
		{
			lock (locker)
			{
				if (__SourceLanguage02 == null)
				{
					__SourceLanguage02 = new RegexLibrary.SourceLanguage02();
				}

				return __SourceLanguage02;
			}
		}

        static private Regex __SourceLanguage03;

        /// <summary>
        /// Remove language attribute.[CommunityServer.Components.SourceLanguage03].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex SourceLanguage03Regex()
		{
			lock (locker)
			{
				if (__SourceLanguage03 == null)
				{
					__SourceLanguage03 = new RegexLibrary.SourceLanguage03();
				}

				return __SourceLanguage03;
			}
		}

		static private Regex __ScreencastEmbedCode;

        /// <summary>
        /// Screencast embed code regex.[CommunityServer.Components.ScreencastEmbedCode].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex ScreencastEmbedCodeRegex()
		{
			// The four Screencast patterns are each built lazily under the shared lock.
			lock (locker)
			{
				if (__ScreencastEmbedCode == null)
				{
					__ScreencastEmbedCode = new RegexLibrary.ScreencastEmbedCode();
				}

				return __ScreencastEmbedCode;
			}
		}

		static private Regex __ScreencastWidthHeight;

        /// <summary>
        /// Screencast width height regex.[CommunityServer.Components.ScreencastWidthHeight].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex ScreencastWidthHeightRegex()
		{
			lock (locker)
			{
				if (__ScreencastWidthHeight == null)
				{
					__ScreencastWidthHeight = new RegexLibrary.ScreencastWidthHeight();
				}

				return __ScreencastWidthHeight;
			}
		}

		static private Regex __ScreencastThumbnailUrl;

        /// <summary>
        /// Screencast thumbnail url regex.[CommunityServer.Components.ScreencastThumbnailUrl].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex ScreencastThumbnailUrlRegex()
		{
			lock (locker)
			{
				if (__ScreencastThumbnailUrl == null)
				{
					__ScreencastThumbnailUrl = new RegexLibrary.ScreencastThumbnailUrl();
				}

				return __ScreencastThumbnailUrl;
			}
		}

		static private Regex __ScreencastSrcUrl;

        /// <summary>
        /// Screencast source url regex.[CommunityServer.Components.ScreencastSrcUrl].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex ScreencastSrcUrlRegex()
		{
			lock (locker)
			{
				if (__ScreencastSrcUrl == null)
				{
					__ScreencastSrcUrl = new RegexLibrary.ScreencastSrcUrl();
				}

				return __ScreencastSrcUrl;
			}
		}

		static private Regex __FindTrustLevel;

        /// <summary>
        /// Find the asp net trust level of the site.[CommunityServer.Components.FindTrustLevel].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex FindTrustLevelRegex()
		{
			// Lazily constructed under the shared lock.
			lock (locker)
			{
				if (__FindTrustLevel == null)
				{
					__FindTrustLevel = new RegexLibrary.FindTrustLevel();
				}

				return __FindTrustLevel;
			}
		}

		static private Regex __PageFilesFindUrls;

        /// <summary>
        /// Find src and href urls in a string.[CommunityServer.Components.PageFilesFindUrls].
        /// </summary>
        /// <returns>A <see cref="Regex">Regex</see> instance.</returns>
		public static Regex PageFilesFindUrlsRegex()
		{
			// Lazily constructed under the shared lock. The same instance is returned on every
			// later call.
			lock (locker)
			{
				if (__PageFilesFindUrls == null)
				{
					__PageFilesFindUrls = new RegexLibrary.PageFilesFindUrls();
				}

				return __PageFilesFindUrls;
			}
		}

		#endregion
	}
}
