using System;

namespace CommunityServer.Components
{
	/// <summary>
	/// A key a user hands to REST clients to act in his name (stored by the data provider's cs_ApiKeys_* procedures).
	/// </summary>
	public class ApiKey
	{
		public int Id { get; set; }

		public int UserId { get; set; }

		public string Name { get; set; }

		public string Value { get; set; }

		public bool Enabled { get; set; }

		public DateTime DateCreated { get; set; }
	}
}
