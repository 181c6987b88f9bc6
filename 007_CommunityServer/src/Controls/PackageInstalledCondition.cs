/*
 * A display condition that is true when the named package's installed state, as reported by
 * PackagesConfiguration, matches PackagedInstalledEquals. That property defaults to true, so by
 * default the condition tests that the package is installed.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Controls
{
    public class PackageInstalledCondition : ConditionBase
    {
        public override bool Result
        {
            // Setting PackagedInstalledEquals to false inverts the test: a package that is not
            // installed then yields true.
            get { return CommunityServer.Configuration.PackagesConfiguration.IsPackageInstalled(this.PackageName) == this.PackagedInstalledEquals; }
        }

        public string PackageName
        {
            // An unset name is passed to the installed check as an empty string.
            get { return (string) ViewState["PackageName"] ?? string.Empty; }
            set { ViewState["PackageName"] = value; }
        }

        public bool PackagedInstalledEquals
        {
            get { return (bool)(ViewState["PackagedInstalledEquals"]?? true); }
            set { ViewState["PackagedInstalledEquals"] = value; }
        }
    }
}
