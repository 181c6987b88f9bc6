using System.Collections;
using Valbeto.Common.Components;

namespace CommunityServer.Spam
{
	/// <summary>
	/// Finds the spam rules: one instance of each SpamRule class in the application's assemblies.
	/// </summary>
	internal class RuleLoader : TypeFinder
	{
		public ArrayList LoadRules()
		{
			return FindType(typeof(SpamRule));
		}
	}
}
