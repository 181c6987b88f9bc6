/*
 * Holds one subscription: the user ID and email address, the section and thread, and a settings
 * value.
 */
using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using System.Data.SqlClient;

namespace CommunityServer.Mail.Common.Components
{
	public class Subscription
	{
		/// <summary>
		/// Has no initializer, so it stays null until set.
		/// </summary>
		private string emailAddress;
		private int userID = 0;
		/// <summary>
		/// A new Subscription has section and thread set to -1, while user ID and settings start at
		/// 0.
		/// </summary>
		private int sectionID = -1;
		private int threadID = -1;
		private int subscriptionSettings = 0;

		public Subscription()
		{
		}

		public int UserID 
		{
			get { return userID; } 
			set { userID = value; }
		}

		public string EmailAddress 
		{
			get { return emailAddress; }
			set { emailAddress = value; }
		}

		public int SectionID 
		{
			get { return sectionID; } 
			set { sectionID = value; }
		}

		public int ThreadID
		{
			get { return threadID; } 
			set { threadID = value; }
		}

		/// <summary>
		/// Stored as a plain int; the setter accepts any value without checks.
		/// </summary>
		public int SubscriptionSettings 
		{ 
			get { return subscriptionSettings; } 
			set { subscriptionSettings = value; }
		}

	}
}
