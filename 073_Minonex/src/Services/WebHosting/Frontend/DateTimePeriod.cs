/*
 * Maps a period name and a date to a Start and End time, and an Interval for statistics. Every End
 * falls on a midnight boundary: the next midnight, or the first of a month. Most Starts reach back
 * further than the named span: an hour earlier for "day", eight days for "week", to the last day
 * of the previous month for "month", thirteen months for "year", and an hour before the cycle day
 * for "billingcycle". An unknown name throws ArgumentOutOfRangeException, both here and in
 * Interval.
 */
using Minonex.WVH;
using System;

namespace Minonex.Services.WebHosting.Frontend
{
	internal struct DateTimePeriod
	{
		public DateTime Start;
		public DateTime End;
		public String Type;

		public DateTimePeriod(String periodType, DateTime date, int startOfCycle)
		{
			this.Type = periodType;
			switch (periodType) {
				case "day":
					this.Start = BeginningOfDay(date);
					// Start is 23:00 on the previous day, and End is the following midnight, so
					// the span is 25 hours.
					this.Start = this.Start.AddHours(-1);
					this.End = EndOfDay(date);
					break;

				case "week":
					this.End = EndOfDay(date);
					// End is the midnight after the date, and Start is 00:00 eight days before
					// that; for a date on the 10th at 15:00, the span runs from the 3rd 00:00 to
					// the 11th 00:00.
					this.Start = BeginningOfDay(this.End.AddDays(-8));
					break;

				case "month":
					this.Start = BeginningOfMonth(date);
					this.Start = this.Start.AddDays(-1);
					this.End = EndOfMonth(date);
					break;

				case "billingcycle":
					// startOfCycle must be a valid day in the date's month, or this constructor
					// throws. If the cycle day is still ahead, such as cycle day 15 on the 10th,
					// the cycle started on the 15th of the previous month.
					this.Start = new DateTime(date.Year, date.Month, startOfCycle);
					if (startOfCycle > date.Day) {
						this.Start = this.Start.AddMonths(-1);
					} 
					// End is fixed one month after the cycle start before Start is moved back by
					// an hour.
					this.End = this.Start.AddMonths(1);
					this.Start = this.Start.AddHours(-1);
					break;

				case "year":
					this.End = EndOfMonth(date);
					// End is the first of the next month; Start is the first day of the month 13
					// months before End.
					this.Start = BeginningOfMonth(this.End.AddMonths(-13));
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public StatisticInterval Interval
		{
			get {
				switch(this.Type) {
					case "day":
						return StatisticInterval.OneHour;
					case "week":
					case "month":
					case "billingcycle":
						return StatisticInterval.OneDay;
					case "year":
						return StatisticInterval.OneMonth;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		private static DateTime BeginningOfDay(DateTime d)
		{
			return new DateTime(d.Year, d.Month, d.Day, 0, 0, 0, 0);
		}

		private static DateTime EndOfDay(DateTime d)
		{
			return BeginningOfDay(d.AddDays(1));
		}

		private static DateTime BeginningOfMonth(DateTime d)
		{
			return new DateTime(d.Year, d.Month, 1);
		}

		private static DateTime EndOfMonth(DateTime d)
		{
			return BeginningOfMonth(d).AddMonths(1);
		}
	}
}
