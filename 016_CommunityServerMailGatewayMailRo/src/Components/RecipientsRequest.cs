/*
 * Adds mail addresses to a collection each time the mail room application raises its address-list
 * event. Either Init overload subscribes the handler, on a given application or on the singleton
 * instance. The handler loads the mailing lists and reads site settings from the current context.
 * Forum lists contribute their own address and weblog lists an address built from section ID and
 * gateway domain.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Net.Mail;
using System.Xml;

using CommunityServer.Components;
using Valbeto.MailGateway.Common.Components;
using Valbeto.MailGateway.Common.MailRoom;

namespace CommunityServer.MailGateway.MailRoom.Components
{
    public class RecipientsRequest : IMailRoomModule
    {
		public RecipientsRequest()
		{
		}

		public void Init( MailRoomApplication mra, XmlNode node )
		{
			mra.HandleAddressListEvent += new AddressListEventHandler( HandleAddressListEvent );
		}

		public void Init()
		{
			MailRoomApplication.Instance().HandleAddressListEvent += new AddressListEventHandler( HandleAddressListEvent );
		}

		internal void HandleAddressListEvent
		(
		ref MailAddressCollection em,
		ref ProcessingResult result,
		MGEventArgs args
		)
		{
			IList<MailingList> lists = MailingLists.GetMailingLists(true, true, true);
			SiteSettings settings = CSContext.Current.SiteSettings;
			foreach( MailingList list in lists )
			{
				// Inactive lists and lists not flagged as mailing lists are skipped; application
				// types other than forum and weblog add nothing.
				if( list.IsActive && list.IsMailingList )
				{
					if( list.ApplicationType == ApplicationType.Forum)
					{
						em.Add( list.DetermineEmailAddress() );
					}
					else if( list.ApplicationType == ApplicationType.Weblog )
					{
						em.Add( string.Format( CultureInfo.InvariantCulture, "{0}@l{1}", list.SectionID, settings.MailGatewayEmailDomain ) );
					}
				}
			}
		}
    }
}
