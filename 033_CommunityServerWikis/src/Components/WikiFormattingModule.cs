/*
 * Cleans and optionally censors wiki, page and comment input before it is saved, and turns [[...]]
 * markup into HTML links when a page or revision is rendered as HTML. Init subscribes one shared
 * handler for wiki add and update and another for page add and update, plus two comment handlers
 * that do the same work. While rendering, ReplaceWikiWordsLinks finds each bracketed word and asks
 * LinkToPage for an anchor. LinkToPage resolves the target wiki and page, falling back to a key
 * normalised by GetFormattedPageKey, and links either to the page or to its creation form.
 * Censorship runs after scrubbing, and only when the site setting enables it.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml;
using System.Text.RegularExpressions;
using CommunityServer.Components;

namespace CommunityServer.Wikis.Components
{
	/// <summary>
	/// Performs formatting on user input when wiki Wikis are created or updated
	/// </summary>
	public class WikiFormattingModule : ICSModule
	{
        #region ICSModule Members

        /// <summary>
        /// Sharing one handler between add and update means new and edited items get identical
        /// cleaning.
        /// </summary>
        public void Init(CSApplication csa, XmlNode node)
        {
            
            WikiEvents.RenderPage += new PageRenderEventHandler(WikiEvents_RenderPage);
            WikiEvents.RenderPageRevision += new PageRevisionRenderEventHandler(WikiEvents_RenderPageRevision);

            WikiEvents.BeforeAddWiki += new WikiEventHandler(WikiEvents_BeforeUpdateWiki);
            WikiEvents.BeforeUpdateWiki += new WikiEventHandler(WikiEvents_BeforeUpdateWiki);

            WikiEvents.BeforeAddPage += new PageEventHandler(WikiEvents_BeforeUpdatePage);
            WikiEvents.BeforeUpdatePage += new PageEventHandler(WikiEvents_BeforeUpdatePage);

            WikiEvents.BeforeAddPageComment += new PageCommentEventHandler(WikiEvents_BeforeAddPageComment);
            WikiEvents.BeforeUpdatePageComment += new PageCommentEventHandler(WikiEvents_BeforeUpdatePageComment);
        }

	    void WikiEvents_RenderPageRevision(PageRevision revision, RenderEventArgs e)
	    {
	        // For any target other than HTML the rendered content is left unchanged.
	        if (e.Target != PostTarget.HTML) // currently, we do not have any need for linking wikiWords in emails
	            return;

	        e.RenderedContent = ReplaceWikiWordsLinks(e.RenderedContent, revision.Page);
	    }

	    void WikiEvents_RenderPage(CommunityServer.Wikis.Components.Page page, RenderEventArgs e)
	    {
	        if (e.Target != PostTarget.HTML) // currently, we do not have any need for linking wikiWords in emails
                return;

	        e.RenderedContent = ReplaceWikiWordsLinks(e.RenderedContent, page);
	    }

        /// <summary>
        /// The lazy .*? makes "[[A]] and [[B]]" two matches instead of one running from the first
        /// [[ to the last ]]. Because . stops at line breaks, a link split over two lines is not
        /// matched.
        /// </summary>
        string ReplaceWikiWordsLinks(string renderedContent, Page page)
        {
            //matching double [[]], which are internal word links
            MatchCollection matches = Regex.Matches(renderedContent, @"\[\[.*?\]\]", RegexOptions.Compiled);
            // Without matches the original string is returned untouched.
            if (matches.Count == 0)
                return renderedContent;

            // Both dictionaries are keyed by match start index, one holding the anchor and the
            // other the length of the text it replaces. Matches do not overlap, so each index is
            // added only once.
            Dictionary<int, String> replaceMatches = new Dictionary<int, String>();
            Dictionary<int, int> replaceMatchLength = new Dictionary<int,int>();
			string wikiWord, link, prefix;
			foreach (Match m in matches)
			{
			    // Trim strips every leading and trailing bracket and then whitespace, so "[[ Home
			    // Page ]]" becomes "Home Page" and "[[[x]]]" becomes "x".
			    wikiWord = m.Value.Trim(new char[] {'[', ']'}).Trim();


			    // A colon marks a link into another wiki. A pipe splits at its last occurrence, so
			    // "Docs|Read these" links key "Docs" with text "Read these", and "a|b|c" gives key
			    // "a|b" and text "c". A match is replaced only when LinkToPage returns true;
			    // otherwise the bracketed text stays as written.
			    if (!wikiWord.Contains(":")) // is there a prefix defining a separated wiki
			    {
			        // is this wikiWord a piped word?
			        if (wikiWord.Contains("|") && LinkToPage(wikiWord.Substring(0, wikiWord.LastIndexOf('|')), page, "", wikiWord.Substring(wikiWord.LastIndexOf('|') + 1), out link))
			        {
			            replaceMatches.Add(m.Index, link);
			            replaceMatchLength.Add(m.Index, m.Length);
			        }
			        else if (LinkToPage(wikiWord, page, "", wikiWord, out link))
			        {
			            replaceMatches.Add(m.Index, link);
			            replaceMatchLength.Add(m.Index, m.Length);
			        }
			    }
			    else // we are linking to a different wiki
			    {
			        //extract prefix
                    prefix = wikiWord.Substring(0, wikiWord.IndexOf(':'));
                    // Only the first colon splits, so "Dev: Setup" gives prefix "Dev" and word
                    // "Setup", while "A:B:C" gives prefix "A" and word "B:C".
                    wikiWord = wikiWord.Remove(0, prefix.Length + 1).Trim();
			        // is this wikiWord a piped word?
			        if (wikiWord.Contains("|") && LinkToPage(wikiWord.Substring(0, wikiWord.LastIndexOf('|')), page, prefix, wikiWord.Substring(wikiWord.LastIndexOf('|') + 1), out link))
			        {
			            replaceMatches.Add(m.Index, link);
			            replaceMatchLength.Add(m.Index, m.Length);
			        }
			        else if (LinkToPage(wikiWord, page, prefix, wikiWord, out link))
			        {
			            replaceMatches.Add(m.Index, link);
			            replaceMatchLength.Add(m.Index, m.Length);
			        }
			    }
			}

			// lengthDelta is the net shift that earlier replacements cause for later indexes. For
			// "x [[Foo]] y [[Bar]]", the first match sits at 2 with length 7; a 30-character
			// anchor makes the delta 23, so the second match, found at 12, is edited at 35.
			int lengthDelta = 0;
			foreach (int replaceMatch in replaceMatches.Keys)
			{
				renderedContent = renderedContent.Remove(replaceMatch + lengthDelta, replaceMatchLength[replaceMatch]);
				renderedContent = renderedContent.Insert(replaceMatch + lengthDelta, replaceMatches[replaceMatch]);
				
				// delta excludes the length of the link since we're going to be inserting new text at indexes greater than
				// the wikiword index
				lengthDelta = lengthDelta - replaceMatchLength[replaceMatch] + replaceMatches[replaceMatch].Length;
			}

			return renderedContent;
        }

        /// <summary>
        /// Returns false only when the target wiki cannot be found. Otherwise it sets anchorString
        /// to a link, for both existing and missing pages, and returns true.
        /// </summary>
        bool LinkToPage(string pageKey, Page siblingPage, string wikiName, string linkName, out string anchorString)
        {
            pageKey = pageKey.Trim();
            wikiName = wikiName.Trim();
            linkName = linkName.Trim();
            anchorString = "";

            // These tooltip templates are fixed English text, not resource lookups.
            string newPageTitle = "Click to create new page titled: {0}";
            string existingPage = "Click to view the page titled: {0}";

            // With no prefix, the wiki of the page being rendered is used; with a prefix, the wiki
            // is looked up by name.
            Wiki wiki = (string.IsNullOrEmpty(wikiName) ? siblingPage.Wiki : Wikis.GetWiki(wikiName));
            if (wiki == null)
                return false;

            // The key is first tried exactly as written; the normalised key is only a fallback.
            Page page = Wikis.GetPage(wiki.ID, pageKey);
            if (page == null)
                page = Wikis.GetPage(wiki.ID, GetFormattedPageKey(pageKey)); //last attempt using the formatted version of the pageKey


            if (page == null)
            {
                newPageTitle = string.Format(newPageTitle, pageKey);

                // A missing page links to the add-page form, using hub URLs when the wiki belongs
                // to a hub and passing the current page along.
                string url = (wiki.Hub == null  ? WikiUrls.Instance().AddPage(wiki, siblingPage, pageKey) : WikiUrls.Instance().HubAddPage(wiki.Hub.ApplicationKey, siblingPage, pageKey));

                // In both templates {0} is href, {1} the visible text, {2} the tooltip and {3} the
                // CSS class. Without link text the raw page key is shown.
                anchorString = (string.IsNullOrEmpty(linkName) ? string.Format("<a class=\"{3}\" href=\"{0}\" title=\"{2}\">{1}</a>", EncodeAttribute(url), EncodeText(pageKey), EncodeAttribute(newPageTitle), "NewPageLink")
                                                               : string.Format("<a class=\"{3}\" href=\"{0}\" title=\"{2}\">{1}</a>", EncodeAttribute(url), EncodeText(linkName), EncodeAttribute(newPageTitle), "NewPageLink"));
            }
            else
            {
                existingPage = string.Format(existingPage, pageKey);
                string vurl = (wiki.Hub == null ? WikiUrls.Instance().View(page) : WikiUrls.Instance().HubView(page));

                // Without link text an existing page shows its stored Title instead of the key
                // that was typed.
                anchorString = (string.IsNullOrEmpty(linkName) ? string.Format("<a class=\"{3}\" href=\"{0}\" title=\"{2}\">{1}</a>", EncodeAttribute(vurl), EncodeText(page.Title), EncodeAttribute(existingPage), "ExistingPageLink")
                                                               : string.Format("<a class=\"{3}\" href=\"{0}\" title=\"{2}\">{1}</a>", EncodeAttribute(vurl), EncodeText(linkName), EncodeAttribute(existingPage), "ExistingPageLink"));
            }
            return true;
        }

        /// <summary>
        /// A null value is encoded as an empty string.
        /// </summary>
        private static string EncodeText(string value)
        {
            // Decode before encoding so already encoded input is not encoded twice, e.g. "&amp;"
            // stays "&amp;" and does not become "&amp;amp;".
            return HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(value ?? string.Empty));
        }

        /// <summary>
        /// HtmlAttributeEncode escapes quotes and ampersands, so the value cannot close the
        /// attribute it is placed in.
        /// </summary>
        private static string EncodeAttribute(string value)
        {
            return HttpUtility.HtmlAttributeEncode(HttpUtility.HtmlDecode(value ?? string.Empty));
        }

        /// <summary>
        /// gets the formatted wiki page key; if it exceeds 225 characters, the key is cut to that length
        /// </summary>
        string GetFormattedPageKey(string pageKey)
        {
            // Characters matched by NameInvalidCharsRegex become spaces, SpacerRegex matches
            // become a single space, and the result is trimmed and lowercased.
            string formattedKey = CSRegex.SpacerRegex().Replace(CSRegex.NameInvalidCharsRegex().Replace(pageKey, " "), " ").Trim().ToLower();

            if (formattedKey.Length > 225)
            {
                // Trimming again after the cut removes a trailing space left when position 225
                // falls between words.
                formattedKey = formattedKey.Substring(0, 225).Trim();
            }

            return formattedKey;
        }

        void WikiEvents_BeforeUpdateWiki(Wiki wiki, EventArgs e)
        {
            if (wiki == null)
                return;

            // The name and description are scrubbed first so that censorship works on the cleaned
            // text.
            wiki.Name = HtmlScrubber.Clean(wiki.Name, true, true);
            wiki.Description = HtmlScrubber.Clean(wiki.Description, true, true);

            CSContext context = CSContext.Current;
            if (context.SiteSettings.EnableCensorship)
            {
                wiki.Name = Transforms.CensorPost(wiki.Name);
                wiki.Description = Transforms.CensorPost(wiki.Description);
            }
        }

        void WikiEvents_BeforeUpdatePage(Page page, EventArgs e)
        {
            if (page == null)
                return;

            // The title is written through SetTitleRaw, both here and after censorship.
            page.FormattedBody = HtmlScrubber.Clean(page.FormattedBody, true, true);
            page.SetTitleRaw(HtmlScrubber.Clean(page.Title, true, true));

            CSContext context = CSContext.Current;
            if (context.SiteSettings.EnableCensorship)
            {
                page.FormattedBody = Transforms.CensorPost(page.FormattedBody);
                page.SetTitleRaw(Transforms.CensorPost(page.Title));
            }

        }

        void WikiEvents_BeforeAddPageComment(PageComment comment, EventArgs e)
        {
            if (comment == null)
                return;
            // Comments go through Formatter.SafeFeedback rather than HtmlScrubber, which pages and
            // wikis use.
            comment.FormattedBody = Formatter.SafeFeedback(comment.FormattedBody, false);
            CSContext context = CSContext.Current;
            if (context.SiteSettings.EnableCensorship)
            {
                comment.FormattedBody = Transforms.CensorPost(comment.FormattedBody);
            }
        }

        void WikiEvents_BeforeUpdatePageComment(PageComment comment, EventArgs e)
        {
            if (comment == null)
                return;
            // Edited comments get exactly the same treatment as new ones.
            comment.FormattedBody = Formatter.SafeFeedback(comment.FormattedBody, false);
            CSContext context = CSContext.Current;
            if (context.SiteSettings.EnableCensorship)
            {
                comment.FormattedBody = Transforms.CensorPost(comment.FormattedBody);
            }
        }

        #endregion

    }
}
