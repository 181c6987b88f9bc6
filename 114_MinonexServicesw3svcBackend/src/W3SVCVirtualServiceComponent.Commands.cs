namespace Minonex.Services.w3svc.Backend
{
	public partial class W3SVCVirtualServiceComponent
	{
		private static string Execute(string command, string args)
		{
			return W3SVCServiceComponent.Execute(command, args);
		}

		/// <summary>Whether the name is free for a new subdomain: no site is named so and it is no alias of this site.</summary>
		private bool CheckSubDomain(string subdomain)
		{
			return CheckDomainAliasForSubDomain(subdomain) == false && m_RemoteObject.GetSiteIndex(subdomain) == -1;
		}
	}
}
