namespace WebHostingCommon
{
	/// <summary>Settings the WebHosting plug-ins share.</summary>
	public class Constants
	{
		/// <summary>The time limit (milliseconds) of the site service's long calls (usage count, export, import): one hour.</summary>
		public const int MAX_CALLBACK_TIMEOUT = 3600000;
	}
}
