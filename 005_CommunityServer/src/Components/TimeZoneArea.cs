/*
 * Names time zones with explicit integer values, all distinct and ranging from 0 to 300, so each
 * value converts back to exactly one name. Because every value is assigned, the order of members
 * carries no meaning; only the numbers matter when casting to or from int. Casting an int that is
 * absent from this list yields an unnamed value that Enum.IsDefined rejects.
 */
namespace CommunityServer.Components
{
	public enum TimeZoneArea
	{
		AfghanistanStandardTime = 175,
		AlaskanStandardTime = 3,
		ArabStandardTime = 150,
		ArabianStandardTime = 165,
		ArabicStandardTime = 158,
		AtlanticStandardTime = 50,
		AUSCentralStandardTime = 245,
		AUSEasternStandardTime = 255,
		AzoresStandardTime = 80,
		CanadaCentralStandardTime = 25,
		CapeVerdeStandardTime = 83,
		CaucasusStandardTime = 170,
		CentralAustraliaStandardTime = 250,
		CentralAmericaStandardTime = 33,
		CentralAsiaStandardTime = 195,
		CentralEuropeStandardTime = 95,
		CentralEuropeanStandardTime = 100,
		CentralPacificStandardTime = 280,
		CentralStandardTime = 20,
		ChinaStandardTime = 210,
		/// <summary>
		/// Zero makes this the default of any unset TimeZoneArea field.
		/// </summary>
		DatelineStandardTime = 0,
		EastAfricaStandardTime = 155,
		EastAustraliaStandardTime = 260,
		EastEuropeStandardTime = 115,
		EastSouthAmericaStandardTime = 65,
		EasternStandardTime = 35,
		EgyptStandardTime = 120,
		EkaterinburgStandardTime = 180,
		FijiStandardTime = 285,
		FLEStandardTime = 125,
		GMTStandardTime = 85,
		GreenlandStandardTime = 73,
		GreenwichStandardTime = 90,
		GTBStandardTime = 130,
		HawaiianStandardTime = 2,
		IndiaStandardTime = 190,
		IranStandardTime = 160,
		JerusalemStandardTime = 135,
		KoreaStandardTime = 230,
		MexicoStandardTime = 30,
		/// <summary>
		/// A separate member with its own value; Enum.Parse needs the full name, including the 2.
		/// </summary>
		MexicoStandardTime2 = 13,
		MidAtlanticStandardTime = 75,
		MountainStandardTime = 10,
		MyanmarStandardTime = 203,
		NorthCentralAsiaStandardTime = 201,
		NepalStandardTime = 193,
		NewZealandStandardTime = 290,
		NewfoundlandStandardTime = 60,
		NorthAsiaEastStandardTime = 227,
		NorthAsiaStandardTime = 207,
		PacificSAStandardTime = 56,
		PacificStandardTime = 4,
		RomanceStandardTime = 105,
		RussianStandardTime = 145,
		SAEasternStandardTime = 70,
		SAPacificStandardTime = 45,
		SAWesternStandardTime = 55,
		SamoaStandardTime = 1,
		SEAsiaStandardTime = 205,
		/// <summary>
		/// Listed out of alphabetical order; the position has no effect because the values are
		/// explicit.
		/// </summary>
		MalayPeninsulaStandardTime = 215,
		SouthAfricaStandardTime = 140,
		SriLankaStandardTime = 200,
		TaipeiStandardTime = 220,
		TasmaniaStandardTime = 265,
		TokyoStandardTime = 235,
		/// <summary>
		/// This member holds the largest value in the list.
		/// </summary>
		TongaStandardTime = 300,
		USEasternStandardTime = 40,
		USMountainStandardTime = 15,
		VladivostokStandardTime = 270,
		WestAustraliaStandardTime = 225,
		WestCentralAfricaStandardTime = 113,
		WestEuropeStandardTime = 110,
		WestAsiaStandardTime = 185,
		WestPacificStandardTime = 275,
		YakutskStandardTime = 240
	}
}
