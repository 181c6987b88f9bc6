using System;
using System.Windows.Forms;

namespace CommunityServer.Upgrader
{
	/// <summary>
	/// The form every step of the upgrade wizard derives from: the folder the upgrader runs from,
	/// which holds its notes, its own config (copied from the site's web.config) and the site's
	/// config files while the upgrade runs.
	/// </summary>
	public class Base : Form
	{
		/// <summary>
		/// Every step carries the upgrader's title (Part2 sets none of its own).
		/// </summary>
		public Base()
		{
			Text = "Community Server 2008.5 Upgrader";
		}

		/// <summary>
		/// The upgrader's folder, ending with the directory separator.
		/// </summary>
		protected string BaseDirectory
		{
			get { return AppDomain.CurrentDomain.BaseDirectory; }
		}
	}
}
