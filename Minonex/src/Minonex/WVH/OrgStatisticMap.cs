using System;
using System.Collections;
using System.Runtime.Serialization;

namespace Minonex.WVH
{
	/// <summary>Statistic values of one organisation, by statistic name.</summary>
	[Serializable]
	public class StatisticMap : Hashtable
	{
		public StatisticMap() {}
		protected StatisticMap(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}

	/// <summary>Statistics keyed by name (organisation or statistic).</summary>
	[Serializable]
	public class BaseStatisticMap : Hashtable
	{
		public BaseStatisticMap() {}
		protected BaseStatisticMap(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}

	/// <summary>The statistics a service collected, by organisation name (each a StatisticMap).</summary>
	[Serializable]
	public class OrgStatisticMap : BaseStatisticMap
	{
		public OrgStatisticMap() {}
		protected OrgStatisticMap(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
}
