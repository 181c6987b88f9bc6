/*
 * Cleans message text before each message update. For activity messages, a newly created status or
 * any update gets feedback formatting and a pass that turns www-style text into anchors. For other
 * messages, the body is scrubbed on create or update, and the subject is HTML-encoded on every
 * event except delete.
 */
using System;
using System.Web;
using System.Xml;
using System.Text.RegularExpressions;

using CommunityServer.Components;

namespace CommunityServer.Messages {
	public class MessageHtmlFormattingModule : ICSModule {

		public void Init(CSApplication csa, XmlNode node) {
			csa.PreMessageUpdate += new CSMessageHandler(csa_PreMessageUpdate);
		}

        /// <summary>
        /// Each match becomes an anchor whose text is the matched text and whose href is that text
        /// with an http scheme prefixed.
        /// </summary>
        private static MatchEvaluator microBlogLinkTransform = delegate(Match m)
        {
            return m.Value.Replace(m.Value, String.Format("<a href=\"http://{0}\">{0}</a>", m.Groups["shortUrl"].Value));
        };
        

		void csa_PreMessageUpdate(MessageBase message, CSEventArgs e)
		{ 
			if(message == null || e.State == ObjectState.Delete)
				return;

			ActivityMessage activityMessage = message as ActivityMessage;
			if(activityMessage != null)
			{
				if((activityMessage.Type == ActivityMessageType.Status.ToString() && e.State == ObjectState.Create) || e.State == ObjectState.Update)
				{
					message.Body = Formatter.SafeFeedback(message.Body, true, false);
					message.Body = Regex.Replace(message.Body, @"(?<shortUrl>w{3}\.{1}.+?[\.\w]+)", microBlogLinkTransform, RegexOptions.Compiled);
				}
				
				// Activity messages return here, so their subject is never encoded.
				return;
			}
						
			//scrubbing not needed for deletion
			if(e.State == ObjectState.Create || e.State == ObjectState.Update) {
				message.Body = HtmlScrubber.Clean(message.Body, false, true);
			}
			
			message.Subject = Globals.EnsureHtmlEncoded(message.Subject);
		}
	}
}
