using System.Collections;

namespace CommunityServer.Components
{
	/// <summary>
	/// AuditSummary object collects audit actions for a given dashboard
	/// </summary>
	public class AuditSummary
	{
		/// <summary>
		/// Internal collection that keeps actions track
		/// </summary>
		private Hashtable collection;

		/// <summary>
		/// Total audits
		/// </summary>
		private int total;

		public AuditSummary()
		{
            this.collection = new Hashtable();
		}

		/// <summary>
		/// Collection of audits
		/// </summary>
		public Hashtable Collection
		{
			get { return this.collection; }
			set { this.collection = value; }
		}

		/// <summary>
		/// Sets/Gets individual ModeratorAction
		/// </summary>
		public int this[ModeratorActions key]
		{
			get 
			{ 
				try
				{
					return (int)this.collection[key];
				}
				catch
				{
					return 0;
				}
			}
			// The running total adds each value that is set, so setting the same key twice counts
			// both values; UpdatedTotal sums only what is stored now.
			set 
			{
				this.collection[key] = value;
				this.total += value;
			}
		}

		/// <summary>
		/// Gets updated total
		/// </summary>
		public int UpdatedTotal
		{
			get 
			{
				int localTotal = 0;
				if(this.collection != null)
				{
					IDictionaryEnumerator enums = this.collection.GetEnumerator();
					while (enums.MoveNext())
					{
						if(!(enums.Value == null))
						{
							localTotal += (int)enums.Value;
						}
					}
				}
				return localTotal;
			}
		}

		/// <summary>
		/// Gets total
		/// </summary>
		public int Total
		{
			get { return this.total; }
		}

		/// <summary>
		/// Gets whether or not the AuditSummary HasActions (Total > 0)
		/// </summary>
		public bool HasActions
		{
			get { return (this.Total > 0); }
		}
	}
}
