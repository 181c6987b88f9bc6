/*
 * A condition that passes when ProductName is set and is a key in the statically imported Licenses
 * collection.
 */
using CommunityServer.Components;
using CommunityServer.Controls;
using static Valbeto.Registration.Licensing;
using System.Web.UI;

namespace CommunityServer.Controls
{
	public class SiteHasLicenseCondition : ConditionBase
	{
		public string ProductName
		{
			get { return (ViewState["ProductName"] as string) ?? string.Empty; }
			set {ViewState["ProductName"] = value;}
		}

		public override bool Result
		{
			get
			{
				// An empty product name fails without looking up the licenses at all.
				return !string.IsNullOrEmpty(ProductName) && Licenses.ContainsKey(ProductName);
			}
		}
	}
}
