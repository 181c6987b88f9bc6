using System;

namespace TelleMex.SingleUserBlog.Common
{
    /// <summary>
    /// A named time zone of this machine (BlogConfigurationSettings.TimeZoneName), used to turn the
    /// universal times kept in the data files into the blog's local times and back.
    /// </summary>
    public class TimeZoneInformation
    {
        private readonly TimeZoneInfo _zone;

        private TimeZoneInformation(TimeZoneInfo zone)
        {
            _zone = zone;
        }

        /// <summary>
        /// Throws TimeZoneNotFoundException when the machine knows no zone of that name.
        /// </summary>
        public static TimeZoneInformation FromName(string name)
        {
            return new TimeZoneInformation(TimeZoneInfo.FindSystemTimeZoneById(name));
        }

        public string Name
        {
            get { return _zone.Id; }
        }

        /// <summary>
        /// The time now in this zone.
        /// </summary>
        public DateTime CurrentDateTime
        {
            get { return FromUniversalTime(DateTime.UtcNow); }
        }

        public DateTime FromUniversalTime(DateTime utcTime)
        {
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utcTime, DateTimeKind.Utc), _zone);
        }

        /// <summary>
        /// Throws when the local time does not exist in this zone or falls outside DateTime's range.
        /// </summary>
        public DateTime ToUniversalTime(DateTime localTime)
        {
            return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(localTime, DateTimeKind.Unspecified), _zone);
        }
    }
}
