using System;
using System.Net.Mail;
using System.Collections.Generic;
using Valbeto.MailGateway.Common.Configuration;
using Valbeto.MailGateway.Common.Components;

namespace CommunityServer.MailGateway.MailRoom
{
	public abstract class EmailHandler
	{
		protected MailMessageXml message;
		protected MailingList list;
		protected ProcessingResult result;

		#region Protected

		protected abstract MailingList CheckAddress(string address);
		protected abstract void LogResult();
		protected abstract void CreatePost();
		protected abstract void CreateAttachments();

		#endregion

		#region Public Static Methods


		public static EmailHandler Process(MailMessage message)
		{
			// Handlers are tried in this order and the first whose addresses map to a mailing list
			// wins, so a list address matching several handlers goes to the earliest one.
			Type[] handlerTypes = new Type[] { typeof(EvolutionGroupHandler), typeof(ForumsHandler)
#if WEBLOGS_HANDLER // WeblogsHandler.cs: its strings are behind a string decoder no part holds, so it stays out
				, typeof(WeblogsHandler)
#endif
			};

			foreach (Type t in handlerTypes)
			{
				EmailHandler handler = Activator.CreateInstance(t, new object[] { message }) as EmailHandler;
				
				if (handler != null && handler.ValidateAddresses())
					return handler;		
			}
			
			// Null means no recipient matched any handler's mailing lists.
			return null;
		}


		#endregion

		#region Constructors


		/// <summary>
		/// A plain MailMessage is wrapped so every handler works on a MailMessageXml.
		/// </summary>
		public EmailHandler(MailMessage message)
		{
			if (message is MailMessageXml)
				this.message = message as MailMessageXml;
			else								
				this.message = new MailMessageXml(message);			
		}


		#endregion

		#region Public Properties

		public MailMessageXml Message
		{
			get { return this.message; }
		}

		public MailingList List
		{
			get { return this.list; }
		}

		public ProcessingResult Result
		{
			get { return this.result; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Validates each entry in to/cc addresses to see if any correlate to a mailing list and
		/// stores the first valid match for future use
		/// </summary>
		/// <returns>True if an "address" maps to a mailing lists, else false</returns>
		public virtual bool ValidateAddresses()
		{
			MailingList l = null;
			
			if(message.To != null)
			{
				// To addresses are checked before CC, and only the first match is kept in list.
				foreach(MailAddress address in message.To)
				{
					if((l = CheckAddress(address.Address)) != null)
					{
						list = l;
						return true;
					}
				}
			}

			if(message.CC != null)
			{
				foreach(MailAddress address in message.CC)
				{
					if((l = CheckAddress(address.Address)) != null)
					{
						list = l;
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// The processing that should occur after validation
		/// </summary>
		public virtual void Process()
		{
			// CreatePost runs first because attachments and logging use the saved post's ID and
			// approval state.
			CreatePost();
			CreateAttachments();
			LogResult();
		}

		#endregion
	}
}
