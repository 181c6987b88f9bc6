/*
 * Hooks the pre-update event for messages. When the site enables censorship, it runs both the body
 * and the subject through the censor transform before the update goes ahead. Null messages and
 * deletes pass through unchanged.
 */
using System.Web;
using System.Xml;

using CommunityServer.Components;

namespace CommunityServer.Messages {
	/// <summary>
	/// Module that hooks Messages into Censorship
	/// </summary>
	public class MessageCensorshipModule : ICSModule
	{
		public void Init(CSApplication csa, XmlNode node)
		{
			csa.PreMessageUpdate += new CSMessageHandler(csa_PreMessageUpdate);
		}

		void csa_PreMessageUpdate(MessageBase message, CSEventArgs e)
		{
			if(message == null || e.State == ObjectState.Delete)
				return;

			CSContext context = CSContext.Current;
			if(!context.SiteSettings.EnableCensorship)
				return;

			message.Body = Transforms.CensorPost(message.Body);
			message.Subject = Transforms.CensorPost(message.Subject);
		}
	}
}
