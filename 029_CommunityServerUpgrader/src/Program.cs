using System;
using System.Windows.Forms;

namespace CommunityServer.Upgrader
{
	internal static class Program
	{
		/// <summary>
		/// The wizard starts at its first step; each step hides itself and shows the next, and
		/// closing any of them exits.
		/// </summary>
		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new Part1());
		}
	}
}
