/*
 * Builds and holds one shared table of 75 hard-coded time-zone definitions, keyed by TimeZoneArea,
 * so callers can fetch a zone's display label, names and offsets. A single instance is created by
 * the static constructor, but its collection stays null until the first read through TimeZones or
 * GetTimeZone. Either reader then calls CreateTimeZones, which builds every entry from literals
 * and stores a new TimeZoneInternationalCollection on the shared instance. TimeZones rebuilds only
 * when the collection is null, while GetTimeZone also rebuilds when the count is not 75, so the
 * two readers do not apply the same test before returning data.
 */
using System;
using System.Web;
using System.Web.Management;
using System.Web.Caching;
using System.Web.Security;
using System.Web.UI;
using System.Security.Principal;
using System.Web.Hosting;
using TimeZone = CommunityServer.Components.TimeZone;
using Timer=System.Timers.Timer;
using System.Configuration.Provider;

namespace CommunityServer.Components
{
	/// <summary>
	/// All public members are static, and the only state is the collection held by the private
	/// singleton. Callers never hold an instance; they go through TimeZones or GetTimeZone, each of
	/// which fills the collection on demand before using it.
	/// </summary>
	public class TimeZoneInternationalManager
	{
		/// <summary>
		/// Set once by the static constructor and readonly, so the reference to the manager never
		/// changes. The _timeZones field inside it is still writable and is replaced each time
		/// CreateTimeZones runs.
		/// </summary>
		private static readonly TimeZoneInternationalManager _instance;
		/// <summary>
		/// Stays null until the first CreateTimeZones call. Each rebuild assigns a brand-new
		/// collection here rather than changing the existing one. A caller that kept the collection
		/// returned by TimeZones still holds the older object after a rebuild, though its contents
		/// match, because every build uses the same literals.
		/// </summary>
		private TimeZoneInternationalCollection _timeZones;

		/// <summary>
		/// Runs once, before any static member of the class is used, so _instance is already set
		/// whenever TimeZones or GetTimeZone reads it. It deliberately leaves the time-zone table
		/// empty. The table is built on the first read, so merely touching the type costs nothing.
		/// </summary>
		static TimeZoneInternationalManager()
		{
			//Instantiate singleton
			_instance = new TimeZoneInternationalManager();
		}

		/// <summary>
		/// Private and empty, so no code outside the class can create a second manager. The static
		/// constructor's call is the only one, and all reads go through that one object.
		/// </summary>
		private TimeZoneInternationalManager()
		{
		}

		/// <summary>
		/// Returns the whole table, building it first if no build has happened yet. For example,
		/// the first access finds _timeZones null, calls CreateTimeZones to store a 75-entry
		/// collection, and returns it. Later accesses return that same object without rebuilding.
		/// </summary>
		public static TimeZoneInternationalCollection TimeZones
		{
			// Only null is tested here. A collection that exists is returned as is, whatever its
			// count, unlike GetTimeZone, which also compares the count with 75 before trusting it.
			get
			{
				//Populate if haven't.
				if (_instance._timeZones == null)
				{
					// Nothing here takes a lock. If two threads find the field null at the same
					// moment, each builds its own collection and the field ends up holding
					// whichever was assigned last. Both hold the same entries, so the result a
					// caller sees does not depend on which one wins.
					CreateTimeZones();
				}
					// The field is read again after the build rather than kept in a local, so the
					// value returned is whatever CreateTimeZones has just stored on the shared
					// instance.
					return _instance._timeZones;

			}
		}

		/// <summary>
		/// Returns the single zone stored under the given key. The 75 in the check equals the
		/// number of entries CreateTimeZones puts into its array. Once a collection with that count
		/// is stored, later calls skip the rebuild and go straight to the lookup. A null field, or
		/// any other count, forces a fresh build first. If entries are ever added to or removed
		/// from the array, this constant has to change with them, or every call will rebuild
		/// whenever the collection's count is not 75.
		/// </summary>
		public static TimeZoneInternational GetTimeZone(TimeZoneArea timeZoneArea)
		{
			//Sanitize, donno how, but sometimes the enum is only a partial election in accordance to known dictionary values. 
			if(_instance._timeZones == null || _instance._timeZones.Count != 75)
			{
				// Discards the current collection, if any, and stores a new one built from the
				// same literals. The lookup below then always runs against a collection that was
				// just built or that already passed the count check.
				CreateTimeZones();
			}

			// The key is matched by the collection's GetByKey. What comes back for a TimeZoneArea
			// value that has no entry in the table is decided there, not here.
			return _instance._timeZones.GetByKey(timeZoneArea);
		}

		/// <summary>
		/// Takes no input and does no I/O. Every call creates all 75 TimeZoneInternational objects
		/// anew, wraps them in one collection, and stores it on the singleton. TimeZones calls it
		/// when the field is null, and GetTimeZone calls it when the field is null or the count is
		/// not 75. It never reads the old collection, so it also works when the stored collection
		/// is damaged or incomplete.
		/// </summary>
		private static void CreateTimeZones()
		{
			// Each entry passes, in this order: its TimeZoneArea key, an integer offset, a display
			// label, a standard-time name with a SYSTEMTIME and 0, and a daylight-time name with a
			// SYSTEMTIME and -60. The offset is the label's offset in minutes with the sign
			// reversed. "(GMT-08:00)" pairs with 480, which is 8 × 60, "(GMT+05:30)" pairs with
			// -330, which is -(5 × 60 + 30), and "(GMT)" pairs with 0. Entries run from 720 down
			// to -780, so a new entry belongs where its offset fits that order. Many entries pass
			// all-zero SYSTEMTIME values for both names, while the rest pass two nonzero ones.
			TimeZoneInternational[] timeZones = new TimeZoneInternational[]
			{
				new TimeZoneInternational(TimeZoneArea.DatelineStandardTime, 720,
				                          "(GMT-12:00) International Date Line West",
				                          "Dateline Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0,
				                          "Dateline Daylight Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.SamoaStandardTime, 660,
				                          "(GMT-11:00) Midway Island, Samoa", "Samoa Standard Time",
				                          new SYSTEMTIME(0,0,0,0,0,0,0,0), 0, "Samoa Daylight Time",
				                          new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.HawaiianStandardTime, 600, "(GMT-10:00) Hawaii",
				                          "Hawaiian Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0,
				                          "Hawaiian Daylight Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.AlaskanStandardTime, 540, "(GMT-09:00) Alaska",
				                          "Alaskan Standard Time", new SYSTEMTIME(0,10,0,5,2,0,0,0), 0, "Alaskan Daylight Time",
				                          new SYSTEMTIME(0,4,0,1,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.PacificStandardTime, 480,
				                          "(GMT-08:00) Pacific Time (US & Canada); Tijuana", "Pacific Standard Time",
				                          new SYSTEMTIME(0,10,0,5,2,0,0,0), 0, "Pacific Daylight Time",
				                          new SYSTEMTIME(0,4,0,1,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.MountainStandardTime, 420,
				                          "(GMT-07:00) Mountain Time (US & Canada)", "Mountain Standard Time",
				                          new SYSTEMTIME(0,10,0,5,2,0,0,0), 0, "Mountain Daylight Time",
				                          new SYSTEMTIME(0,4,0,1,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.MexicoStandardTime2, 420,
				                          "(GMT-07:00) Chihuahua, La Paz, Mazatlan", "Mexico Standard Time 2",
				                          new SYSTEMTIME(0,10,0,5,2,0,0,0), 0, "Mexico Daylight Time 2",
				                          new SYSTEMTIME(0,4,0,1,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.USMountainStandardTime, 420, "(GMT-07:00) Arizona",
				                          "US Mountain Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0,
				                          "US Mountain Daylight Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.CentralStandardTime, 360, "(GMT-06:00) Central Time (US & Canada)",
				                          "Central Standard Time", new SYSTEMTIME(0,10,0,5,2,0,0,0), 0,
				                          "Central Daylight Time", new SYSTEMTIME(0,4,0,1,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.CanadaCentralStandardTime, 360, "(GMT-06:00) Saskatchewan",
				                          "Canada Central Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0,
				                          "Canada Central Daylight Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.MexicoStandardTime, 360,
				                          "(GMT-06:00) Guadalajara, Mexico City, Monterrey", "Mexico Standard Time",
				                          new SYSTEMTIME(0,10,0,5,2,0,0,0), 0, "Mexico Daylight Time",
				                          new SYSTEMTIME(0,4,0,1,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.CentralAmericaStandardTime, 360, "(GMT-06:00) Central America",
				                          "Central America Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0,
				                          "Central America Daylight Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.EasternStandardTime, 300,
				                          "(GMT-05:00) Eastern Time (US & Canada)", "Eastern Standard Time",
				                          new SYSTEMTIME(0,10,0,5,2,0,0,0), 0, "Eastern Daylight Time",
				                          new SYSTEMTIME(0,4,0,1,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.USEasternStandardTime, 300, "(GMT-05:00) Indiana (East)",
				                          "US Eastern Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0,
				                          "US Eastern Daylight Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.SAPacificStandardTime, 300, "(GMT-05:00) Bogota, Lima, Quito",
				                          "SA Pacific Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0,
				                          "SA Pacific Daylight Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.AtlanticStandardTime, 240, "(GMT-04:00) Atlantic Time (Canada)",
				                          "Atlantic Standard Time", new SYSTEMTIME(0,10,0,5,2,0,0,0), 0,
				                          "Atlantic Daylight Time", new SYSTEMTIME(0,4,0,1,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.SAWesternStandardTime, 240, "(GMT-04:00) Caracas, La Paz",
				                          "SA Western Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0,
				                          "SA Western Daylight Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.PacificSAStandardTime, 240, "(GMT-04:00) Santiago",
				                          "Pacific SA Standard Time", new SYSTEMTIME(0,3,6,2,0,0,0,0), 0,
				                          "Pacific SA Daylight Time", new SYSTEMTIME(0,10,6,2,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.NewfoundlandStandardTime, 210, "(GMT-03:30) Newfoundland",
				                          "Newfoundland Standard Time", new SYSTEMTIME(0,10,0,5,2,0,0,0), 0,
				                          "Newfoundland Daylight Time", new SYSTEMTIME(0,4,0,1,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.EastSouthAmericaStandardTime, 180, "(GMT-03:00) Brasilia",
				                          "E. South America Standard Time", new SYSTEMTIME(0,2,0,2,2,0,0,0), 0,
				                          "E. South America Daylight Time", new SYSTEMTIME(0,10,0,3,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.SAEasternStandardTime, 180, "(GMT-03:00) Buenos Aires, Georgetown",
				                          "SA Eastern Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0,
				                          "SA Eastern Daylight Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.GreenlandStandardTime, 180, "(GMT-03:00) Greenland",
				                          "Greenland Standard Time", new SYSTEMTIME(0,10,0,5,2,0,0,0), 0,
				                          "Greenland Daylight Time", new SYSTEMTIME(0,4,0,1,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.MidAtlanticStandardTime, 120, "(GMT-02:00) Mid-Atlantic",
				                          "Mid-Atlantic Standard Time", new SYSTEMTIME(0,9,0,5,2,0,0,0), 0,
				                          "Mid-Atlantic Daylight Time", new SYSTEMTIME(0,3,0,5,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.AzoresStandardTime, 60, "(GMT-01:00) Azores", "Azores Standard Time",
				                          new SYSTEMTIME(0,10,0,5,3,0,0,0), 0, "Azores Daylight Time",
				                          new SYSTEMTIME(0,3,0,5,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.CapeVerdeStandardTime, 60, "(GMT-01:00) Cape Verde Is.",
				                          "Cape Verde Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0,
				                          "Cape Verde Daylight Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.GMTStandardTime, 0,
				                          "(GMT) Greenwich Mean Time : Dublin, Edinburgh, Lisbon, London",
				                          "GMT Standard Time", new SYSTEMTIME(0,10,0,5,2,0,0,0), 0, "GMT Daylight Time",
				                          new SYSTEMTIME(0,3,0,5,1,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.GreenwichStandardTime, 0, "(GMT) Casablanca, Monrovia",
				                          "Greenwich Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0,
				                          "Greenwich Daylight Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.CentralEuropeStandardTime, -60,
				                          "(GMT+01:00) Belgrade, Bratislava, Budapest, Ljubljana, Prague",
				                          "Central Europe Standard Time", new SYSTEMTIME(0,10,0,5,3,0,0,0), 0,
				                          "Central Europe Daylight Time", new SYSTEMTIME(0,3,0,5,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.CentralEuropeanStandardTime, -60,
				                          "(GMT+01:00) Sarajevo, Skopje, Warsaw, Zagreb", "Central European Standard Time",
				                          new SYSTEMTIME(0,10,0,5,3,0,0,0), 0, "Central European Daylight Time",
				                          new SYSTEMTIME(0,3,0,5,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.RomanceStandardTime, -60,
				                          "(GMT+01:00) Brussels, Copenhagen, Madrid, Paris", "Romance Standard Time",
				                          new SYSTEMTIME(0,10,0,5,3,0,0,0), 0, "Romance Daylight Time",
				                          new SYSTEMTIME(0,3,0,5,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.WestEuropeStandardTime, -60,
				                          "(GMT+01:00) Amsterdam, Berlin, Bern, Rome, Stockholm, Vienna",
				                          "W. Europe Standard Time", new SYSTEMTIME(0,10,0,5,3,0,0,0), 0,
				                          "W. Europe Daylight Time", new SYSTEMTIME(0,3,0,5,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.WestCentralAfricaStandardTime, -60, "(GMT+01:00) West Central Africa",
				                          "W. Central Africa Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0,
				                          "W. Central Africa Daylight Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.EastEuropeStandardTime, -120, "(GMT+02:00) Bucharest",
				                          "E. Europe Standard Time", new SYSTEMTIME(0,10,0,5,1,0,0,0), 0,
				                          "E. Europe Daylight Time", new SYSTEMTIME(0,3,0,5,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.EgyptStandardTime, -120, "(GMT+02:00) Cairo", "Egypt Standard Time",
				                          new SYSTEMTIME(0,9,3,5,2,0,0,0), 0, "Egypt Daylight Time",
				                          new SYSTEMTIME(0,5,5,1,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.FLEStandardTime, -120, "(GMT+02:00) Helsinki, Kyiv, Riga, Sofia, Tallinn, Vilnius",
				                          "FLE Standard Time", new SYSTEMTIME(0,10,0,5,4,0,0,0), 0, "FLE Daylight Time",
				                          new SYSTEMTIME(0,3,0,5,3,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.GTBStandardTime, -120, "(GMT+02:00) Athens, Beirut, Istanbul, Minsk",
				                          "GTB Standard Time", new SYSTEMTIME(0,10,0,5,3,0,0,0), 0, "GTB Daylight Time",
				                          new SYSTEMTIME(0,3,0,5,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.JerusalemStandardTime, -120, "(GMT+02:00) Jerusalem",
				                          "Jerusalem Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0, "Jerusalem Daylight Time",
				                          new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.SouthAfricaStandardTime, -120, "(GMT+02:00) Harare, Pretoria",
				                          "South Africa Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0,
				                          "South Africa Daylight Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.RussianStandardTime, -180, "(GMT+03:00) Moscow, St. Petersburg, Volgograd",
				                          "Russian Standard Time", new SYSTEMTIME(0,10,0,5,3,0,0,0), 0,
				                          "Russian Daylight Time", new SYSTEMTIME(0,3,0,5,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.ArabStandardTime, -180, "(GMT+03:00) Kuwait, Riyadh",
				                          "Arab Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0, "Arab Daylight Time",
				                          new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.EastAfricaStandardTime, -180, "(GMT+03:00) Nairobi",
				                          "E. Africa Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0,
				                          "E. Africa Daylight Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.ArabicStandardTime, -180, "(GMT+03:00) Baghdad", "Arabic Standard Time",
				                          new SYSTEMTIME(0,10,0,1,4,0,0,0), 0, "Arabic Daylight Time",
				                          new SYSTEMTIME(0,4,0,1,3,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.IranStandardTime, -210, "(GMT+03:30) Tehran", "Iran Standard Time",
				                          new SYSTEMTIME(0,9,2,4,2,0,0,0), 0, "Iran Daylight Time",
				                          new SYSTEMTIME(0,3,0,1,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.ArabianStandardTime, -240, "(GMT+04:00) Abu Dhabi, Muscat",
				                          "Arabian Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0, "Arabian Daylight Time",
				                          new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.CaucasusStandardTime, -240, "(GMT+04:00) Baku, Tbilisi, Yerevan",
				                          "Caucasus Standard Time", new SYSTEMTIME(0,10,0,5,3,0,0,0), 0,
				                          "Caucasus Daylight Time", new SYSTEMTIME(0,3,0,5,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.AfghanistanStandardTime, -270, "(GMT+04:30) Kabul",
				                          "Afghanistan Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0,
				                          "Afghanistan Daylight Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.EkaterinburgStandardTime, -300, "(GMT+05:00) Ekaterinburg",
				                          "Ekaterinburg Standard Time", new SYSTEMTIME(0,10,0,5,3,0,0,0), 0,
				                          "Ekaterinburg Daylight Time", new SYSTEMTIME(0,3,0,5,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.WestAsiaStandardTime, -300, "(GMT+05:00) Islamabad, Karachi, Tashkent",
				                          "West Asia Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0,
				                          "West Asia Daylight Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.IndiaStandardTime, -330, "(GMT+05:30) Chennai, Kolkata, Mumbai, New Delhi",
				                          "India Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0, "India Daylight Time",
				                          new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.NepalStandardTime, -345, "(GMT+05:45) Kathmandu", "Nepal Standard Time",
				                          new SYSTEMTIME(0,0,0,0,0,0,0,0), 0, "Nepal Daylight Time",
				                          new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.CentralAsiaStandardTime, -360, "(GMT+06:00) Astana, Dhaka",
				                          "Central Asia Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0,
				                          "Central Asia Daylight Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.SriLankaStandardTime, -360, "(GMT+06:00) Sri Jayawardenepura",
				                          "Sri Lanka Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0,
				                          "Sri Lanka Daylight Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.NorthCentralAsiaStandardTime, -360, "(GMT+06:00) Almaty, Novosibirsk",
				                          "N. Central Asia Standard Time", new SYSTEMTIME(0,10,0,5,3,0,0,0), 0,
				                          "N. Central Asia Daylight Time", new SYSTEMTIME(0,3,0,5,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.MyanmarStandardTime, -390, "(GMT+06:30) Rangoon", "Myanmar Standard Time",
				                          new SYSTEMTIME(0,0,0,0,0,0,0,0), 0, "Myanmar Daylight Time",
				                          new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.SEAsiaStandardTime, -420, "(GMT+07:00) Bangkok, Hanoi, Jakarta",
				                          "SE Asia Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0, "SE Asia Daylight Time",
				                          new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.NorthAsiaStandardTime, -420, "(GMT+07:00) Krasnoyarsk",
				                          "North Asia Standard Time", new SYSTEMTIME(0,10,0,5,3,0,0,0), 0,
				                          "North Asia Daylight Time", new SYSTEMTIME(0,3,0,5,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.ChinaStandardTime, -480, "(GMT+08:00) Beijing, Chongqing, Hong Kong, Urumqi",
				                          "China Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0, "China Daylight Time",
				                          new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.MalayPeninsulaStandardTime, -480, "(GMT+08:00) Kuala Lumpur, Singapore",
				                          "Malay Peninsula Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0,
				                          "Malay Peninsula Daylight Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.TaipeiStandardTime, -480, "(GMT+08:00) Taipei", "Taipei Standard Time",
				                          new SYSTEMTIME(0,0,0,0,0,0,0,0), 0, "Taipei Daylight Time",
				                          new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.WestAustraliaStandardTime, -480, "(GMT+08:00) Perth",
				                          "W. Australia Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0,
				                          "W. Australia Daylight Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.NorthAsiaEastStandardTime, -480, "(GMT+08:00) Irkutsk, Ulaan Bataar",
				                          "North Asia East Standard Time", new SYSTEMTIME(0,10,0,5,3,0,0,0), 0,
				                          "North Asia East Daylight Time", new SYSTEMTIME(0,3,0,5,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.KoreaStandardTime, -540, "(GMT+09:00) Seoul", "Korea Standard Time",
				                          new SYSTEMTIME(0,0,0,0,0,0,0,0), 0, "Korea Daylight Time",
				                          new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.TokyoStandardTime, -540, "(GMT+09:00) Osaka, Sapporo, Tokyo",
				                          "Tokyo Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0, "Tokyo Daylight Time",
				                          new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.YakutskStandardTime, -540, "(GMT+09:00) Yakutsk",
				                          "Yakutsk Standard Time", new SYSTEMTIME(0,10,0,5,3,0,0,0), 0, "Yakutsk Daylight Time",
				                          new SYSTEMTIME(0,3,0,5,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.AUSCentralStandardTime, -570, "(GMT+09:30) Darwin",
				                          "AUS Central Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0,
				                          "AUS Central Daylight Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.CentralAustraliaStandardTime, -570, "(GMT+09:30) Adelaide",
				                          "Cen. Australia Standard Time", new SYSTEMTIME(0,3,0,5,3,0,0,0), 0,
				                          "Cen. Australia Daylight Time", new SYSTEMTIME(0,10,0,5,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.AUSEasternStandardTime, -600,
				                          "(GMT+10:00) Canberra, Melbourne, Sydney", "AUS Eastern Standard Time",
				                          new SYSTEMTIME(0,3,0,5,3,0,0,0), 0, "AUS Eastern Daylight Time",
				                          new SYSTEMTIME(0,10,0,5,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.EastAustraliaStandardTime, -600, "(GMT+10:00) Brisbane",
				                          "E. Australia Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0,
				                          "E. Australia Daylight Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.TasmaniaStandardTime, -600, "(GMT+10:00) Hobart", "Tasmania Standard Time",
				                          new SYSTEMTIME(0,3,0,5,3,0,0,0), 0, "Tasmania Daylight Time",
				                          new SYSTEMTIME(0,10,0,1,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.VladivostokStandardTime, -600, "(GMT+10:00) Vladivostok",
				                          "Vladivostok Standard Time", new SYSTEMTIME(0,10,0,5,3,0,0,0), 0,
				                          "Vladivostok Daylight Time", new SYSTEMTIME(0,3,0,5,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.WestPacificStandardTime, -600, "(GMT+10:00) Guam, Port Moresby",
				                          "West Pacific Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0,
				                          "West Pacific Daylight Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.CentralPacificStandardTime, -660,
				                          "(GMT+11:00) Magadan, Solomon Is., New Caledonia", "Central Pacific Standard Time",
				                          new SYSTEMTIME(0,0,0,0,0,0,0,0), 0, "Central Pacific Daylight Time",
				                          new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.FijiStandardTime, -720, "(GMT+12:00) Fiji, Kamchatka, Marshall Is.",
				                          "Fiji Standard Time", new SYSTEMTIME(0,0,0,0,0,0,0,0), 0, "Fiji Daylight Time",
				                          new SYSTEMTIME(0,0,0,0,0,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.NewZealandStandardTime, -720, "(GMT+12:00) Auckland, Wellington",
				                          "New Zealand Standard Time", new SYSTEMTIME(0,3,0,3,2,0,0,0), 0,
				                          "New Zealand Daylight Time", new SYSTEMTIME(0,10,0,1,2,0,0,0), -60),
				new TimeZoneInternational(TimeZoneArea.TongaStandardTime, -780, "(GMT+13:00) Nuku'alofa", "Tonga Standard Time",
				                          new SYSTEMTIME(0,0,0,0,0,0,0,0), 0, "Tonga Daylight Time",
				                          new SYSTEMTIME(0,0,0,0,0,0,0,0), -60)
			};

			// This is the only place the field is written. The whole table is swapped in a single
			// reference assignment, so a reader sees either the previous collection or the
			// complete new one, never a partly filled table.
			_instance._timeZones = new TimeZoneInternationalCollection(timeZones);
		}
	}
}
