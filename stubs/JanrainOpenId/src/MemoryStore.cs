// Stands in for Janrain.OpenId.Store.MemoryStore of the Janrain OpenID library (no package source
// serves it): the process-wide memory of the logins begun and not yet completed.
using System;
using System.Collections.Generic;

namespace Janrain.OpenId.Store
{
	public class MemoryStore
	{
		private static readonly MemoryStore instance = new MemoryStore();
		private readonly Dictionary<string, Consumer.PendingLogin> pending = new Dictionary<string, Consumer.PendingLogin>();

		public static MemoryStore GetInstance()
		{
			return instance;
		}

		internal string Add(Consumer.PendingLogin login)
		{
			string nonce = Guid.NewGuid().ToString("N");
			lock (pending)
				pending[nonce] = login;
			return nonce;
		}

		/// <summary>
		/// The login begun under the nonce, once: a second answer with the same nonce finds none.
		/// </summary>
		internal Consumer.PendingLogin Take(string nonce)
		{
			Consumer.PendingLogin login;
			lock (pending)
			{
				if (nonce == null || !pending.TryGetValue(nonce, out login))
					return null;
				pending.Remove(nonce);
			}
			return login;
		}
	}
}
