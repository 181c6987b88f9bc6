using System;

namespace Minonex.WVH
{
	/// <summary>
	/// Spans of usage statistics the engine reports (bandwidth history): a chart's whole range (Hour, Day,
	/// Month, Year) or the length of one step (OneHour, OneDay, Weekly, OneMonth; None: each sample as taken).
	/// </summary>
	public enum StatisticInterval
	{
		Hour, Day, Month, Year,
		OneHour, OneDay, OneMonth,
		Weekly, None
	}

	/// <summary>Names a statistic the engine collects (e.g. "w3svcbwusage": a counter of web traffic in bytes).</summary>
	[Serializable]
	public class StatisticInstanceKey : Key
	{
		public string Name;

		public StatisticInstanceKey() {}
		public StatisticInstanceKey(string name) { Name = name; }
	}

	/// <summary>The samples of a statistic over a time span, one per interval, oldest first.</summary>
	[Serializable]
	public class HistoricalStatisticList
	{
		public HistoricalStatisticItem[] stats;
	}

	/// <summary>How the engine sums bandwidth use: per protocol (HTTP) or per organization level (sites, resellers).</summary>
	public enum BandwidthAggregationType
	{
		HTTP, WVHOU_SITE, WVHOU_RESELLER, WVHOU_CUSTOM_RESELLER
	}

	/// <summary>One value of a usage history: the value counted from one time to the next (-1: none counted).</summary>
	[Serializable]
	public class HistoricalStatisticItem
	{
		public DateTime from;
		public DateTime to;
		public long StatisticValue;
	}

	/// <summary>Resellers (their data only) as the engine lists them.</summary>
	[Serializable]
	public class ResellerDataList
	{
		public ResellerData[] resellers;
		public int totalCount;
	}
}
