/*
 * Turns each newly created, approved forum post in a section set up as a mailing list into one
 * email per recipient, and puts each email on the outbound message queue. Init registers Post on
 * the application's PostPostUpdate event, and Post ignores everything except forum creations.
 * Recipients come from section and thread subscriptions merged without duplicates or, in passive
 * mode, from the single address set on the list. The subject, the HTML and text bodies and the
 * character sets are built once per post. A Message is then filled for each recipient and sent in
 * its own queue transaction, using the addresses and queue path from CSMConfiguration.
 */
using System;
using System.Collections;
using System.Web;
using System.Messaging;
using System.Xml;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Mail.Common.Components
{
	/// <summary>
	/// Handles subscription updates
	/// </summary>
	public class CSMCSModule : ICSModule
	{

		#region ICSModule Members


        /// <summary>
        /// Called with the application object when the module starts; the XmlNode argument is not
        /// read.
        /// </summary>
        public void Init(CSApplication csa, XmlNode node)
        {
            csa.PostPostUpdate += new CSPostEventHandler(Post);
        }

		#endregion

        /// <summary>
        /// Returns without sending for anything but a newly created forum post, for sections with
        /// no mailing list or with the list turned off, and for posts not yet approved.
        /// </summary>
        internal void Post(IContent content, CSPostEventArgs e)
        {
            CSContext csContext = CSContext.Current;

            if (e.ApplicationType == ApplicationType.Forum && e.State == ObjectState.Create)
            {

                CommunityServer.Components.Post post = content as CommunityServer.Components.Post;

                MailingList ml = MailingLists.GetMailingList(post.SectionID);
                if (ml == null || !ml.IsMailingList)
                {
                    return;
                }

                if (!post.IsApproved)
                {
                    return;
                }

                // Tags the subject with the list name, so "Hello" on list "dev" becomes "[dev]
                // Hello".
                string postSubject = "[" + ml.ListName + "] " + post.Subject;

                // For a reply the tag goes after the prefix, so "Re: Hello" becomes "Re: [dev]
                // Hello" rather than "[dev] Re: Hello"; the test ignores case and the first three
                // characters keep their original casing.
                if (post.Subject.ToLower().StartsWith("re: "))
                {
					postSubject = post.Subject.Substring(0, 3) + " [" + ml.ListName + "] " + post.Subject.Substring(4);
                }

				// Decoded after the subject is put together, so HTML entities in the stored
				// subject or list name become plain characters in the mail header.
				postSubject = Globals.HtmlDecode(postSubject);
                // The sender's display name comes from a fresh user lookup by ID, not from the
                // post object.
                string fromDisplayName = Users.GetUser(post.User.UserID, false).DisplayName;

                Hashtable recips;
                // Subscription mode: both recipient tables are keyed by string, and the send loop
                // below uses those keys as email addresses.
                if (!ml.PassiveMode)
                {
                    recips = CommonDataProvider.Instance().GetEmailsTrackingSectionByPostID(post.PostID);

                    Hashtable recipsThreadOnly = CommonDataProvider.Instance().GetEmailsTrackingThread(post.PostID);

                    // make sure we are not duplicating emails
                    // if someone has watch on thread or section they should
                    // only get subsequent emails to the thread
                    foreach (string item in recips.Keys)
					{
						User user = recipsThreadOnly[item] as User;
						if (user != null)
						{
							recipsThreadOnly.Remove(item);
                        }
                    }

                    // The entries left in the thread table belong to people who watch only the
                    // thread; the removal above keeps Hashtable.Add here from hitting a duplicate
                    // key.
                    foreach (string item in recipsThreadOnly.Keys)
                    {
                        recips.Add(item, recipsThreadOnly[item] as User);
                    }

                    recipsThreadOnly.Clear();
                }
                else
                {
                    // Passive mode sends a single copy to the list's passive address instead of to
                    // subscribers, under the anonymous user's ID with HTML mail enabled, so an
                    // HTML post goes out as HTML.
                    recips = new Hashtable();

                    User user = new User();
                    user.UserID = Users.GetAnonymousUser().UserID;
                    user.EnableHtmlEmail = true;
                    user.Email = ml.PassiveModeAddress;

                    recips.Add(user.Email, user);
                }

                string bodyHtml;
                string bodyText;

                // Both branches build the same two bodies and differ only in the base of the post
                // link: the current request's host during a web request, the site settings URL
                // otherwise.
                if (csContext.IsWebRequest)
                {
                    bodyHtml = String.Format("<html xmlns=\"http://www.w3.org/1999/xhtml\">\n<body>\n{0}<br /><br /><a href=\"{1}\">{1}</a>{2}</body>\n</html>",
                                                post.RenderedBody(PostTarget.Email),
                                                Globals.HostPath(csContext.Context.Request.Url) + SiteUrls.Instance().Post(post.PostID),
                                                ml.GetExtendedAttribute("FooterMessage"));

                    // Plain-text version: tags stripped, entities decoded, double newlines
                    // collapsed to single ones and non-breaking spaces turned into ordinary
                    // spaces, followed by the link and the tag-stripped footer on their own lines.
                    bodyText = String.Format("{0}\n\n{1}\n{2}",
                                                Globals.HtmlDecode(Transforms.StripHtmlXmlTags(post.RenderedBody(PostTarget.Email)))
                                                .Replace("\n\n", "\n")
                                                .Replace('\u00A0', ' '),
                                                Globals.HostPath(csContext.Context.Request.Url) + SiteUrls.Instance().Post(post.PostID),
                                                Globals.HtmlDecode(Transforms.StripHtmlXmlTags(ml.GetExtendedAttribute("FooterMessage"))) );
                }
                else
                {
                    bodyHtml = String.Format("<html xmlns=\"http://www.w3.org/1999/xhtml\">\n<body>\n{0}<br /><br /><a href=\"{1}\">{1}</a>{2}</body>\n</html>",
                                                post.RenderedBody(PostTarget.Email),
                                                csContext.SiteSettings.SiteUrl + SiteUrls.Instance().Post(post.PostID),
                                                ml.GetExtendedAttribute("FooterMessage"));

                    bodyText = String.Format("{0}\n\n{1}\n{2}",
                                                Globals.HtmlDecode(Transforms.StripHtmlXmlTags(post.RenderedBody(PostTarget.Email)))
                                                .Replace("\n\n", "\n")
                                                .Replace('\u00A0', ' '),
                                                csContext.SiteSettings.SiteUrl + SiteUrls.Instance().Post(post.PostID),
                                                Globals.HtmlDecode(Transforms.StripHtmlXmlTags(ml.GetExtendedAttribute("FooterMessage"))) );
                }

                // Both stay null unless the section's default language has a charset entry; while
                // null, the Message keeps its own default.
                string characterSet = null;
                string headerCharacterSet = null;

                if (!Globals.IsNullorEmpty(ResourceManager.GetLanguageCharsets()[post.Section.DefaultLanguage]))
                {
                    characterSet = ResourceManager.GetLanguageCharsets()[post.Section.DefaultLanguage];
                    // An entry of the form "X;Y" is split into body charset X and header charset
                    // Y; without a semicolon the whole entry becomes the body charset and no
                    // header charset is set.
                    if (characterSet.IndexOf(";") != -1)
                    {
                        headerCharacterSet = characterSet.Substring(characterSet.IndexOf(";") + 1);
                        characterSet = characterSet.Substring(0, characterSet.IndexOf(";"));
                    }
                }


                // One message per recipient key; every message shares the subject and bodies built
                // above.
                foreach (string emailAddress in recips.Keys)
                {
                    User recip = recips[emailAddress] as User;

                    // compose the message
                    Message m = new Message();
                    m.FromName = fromDisplayName;
                    // Per-author from address: the username a.b becomes comm+a_b followed by the
                    // configured domain, which CSMConfiguration always prefixes with @.
                    m.FromAddress = "comm+" + post.User.Username.Replace(".", "_") + CSMConfiguration.Instance().DefaultEmailDomain;
                    m.ToAddress = recip.Email;
                    m.Subject = postSubject;
                    // Sender and reply-to both use the list address plus the domain, so replies go
                    // to the list rather than to the author.
                    m.Sender = ml.EmailAddress + CSMConfiguration.Instance().DefaultEmailDomain;
					m.ReplyTo = ml.EmailAddress + CSMConfiguration.Instance().DefaultEmailDomain;

                    // HTML is used only when the recipient accepts HTML mail and the post itself
                    // is HTML; in every other case the text body is sent.
                    if (recip.EnableHtmlEmail && post.PostType == PostContentType.Html)
                    {
                        m.BodyFormat = MailFormat.Html;
                        m.Body = bodyHtml;
                    }
                    else
                    {
                        m.BodyFormat = MailFormat.Text;
                        m.Body = bodyText;
                    }

                    m.Priority = MailPriority.Normal;
                    m.PostID = post.PostID;
                    m.ReplyPostID = post.ParentID;
                    // For a forum list this is the list's own address plus the domain, as built by
                    // DetermineEmailAddress.
                    m.ListAddress = ml.DetermineEmailAddress();
                    m.UserID = recip.UserID;
                    m.ApplicationName = csContext.SiteSettings.ApplicationName;
                    if (characterSet != null)
                    {
                        m.CharacterSet = characterSet;
                    }
                    if (headerCharacterSet != null)
                    {
                        m.HeaderCharacterSet = headerCharacterSet;
                    }

                    // send it
                    MessageQueue mq;

                    // This existence check runs once per recipient; a missing queue is created as
                    // transactional (second argument true), which the transactional Send below
                    // needs.
                    if (!System.Messaging.MessageQueue.Exists(CSMConfiguration.Instance().OutboundQueue))
                    {
                        mq = System.Messaging.MessageQueue.Create(CSMConfiguration.Instance().OutboundQueue, true);
                    }
                    else
                    {
                        mq = new System.Messaging.MessageQueue(CSMConfiguration.Instance().OutboundQueue);
                    }

                    // Each message is queued in its own transaction, so a failure aborts and logs
                    // only that message and the loop goes on to the next recipient.
                    MessageQueueTransaction mqt = new MessageQueueTransaction();

                    try
                    {
                        mqt.Begin();
                        // The label carries the recipient address, so each queued item can be
                        // identified without reading its body.
                        mq.Send(m, "Email: " + m.ToAddress, mqt);
                        mqt.Commit();
                    }
                    catch (Exception ex)
                    {
                        mqt.Abort();
						new CSException(CSExceptionType.Unknown, "Mailing list does not appear to be enabled for the discussion or there is a problem enqueuing a message.", ex).Log();
					}
                }

            }
        }
	}
}
