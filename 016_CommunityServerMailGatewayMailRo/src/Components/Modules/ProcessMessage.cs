/*
 * Mail-room module that forwards each ProcessMessageEvent to Handler.ProcessMessage, passing the
 * result by reference so the status set there reaches the caller.
 */
using Valbeto.MailGateway.Common.Components;

using System.Net.Mail;

using Valbeto.MailGateway.Common.MailRoom;

using CommunityServer.Components;

using System.Xml;

namespace CommunityServer.MailGateway.MailRoom.Components.Modules
{
	public class ProcessMessage : IMailRoomModule
	{
		public void Init(MailRoomApplication mra, XmlNode node)
		{
			mra.ProcessMessageEvent += new MailMessageEventHandler(OnProcessMessageEvent);
		}

		/// <summary>
		/// Subscribes to the shared MailRoomApplication instance; each Init call adds a separate
		/// subscription.
		/// </summary>
		public void Init()
		{
			MailRoomApplication.Instance().ProcessMessageEvent += new MailMessageEventHandler(OnProcessMessageEvent);
		}



		internal void OnProcessMessageEvent(ref System.Net.Mail.MailMessage message, ref ProcessingResult result, MGEventArgs e)
		{
			Handler.ProcessMessage(message, ref result);
		}
	}
}
