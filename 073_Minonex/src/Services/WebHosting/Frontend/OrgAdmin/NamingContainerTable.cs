/*
 * Table that also acts as a naming container, scoping its children's IDs.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Minonex.Services.WebHosting.Frontend.OrgAdmin
{
	internal class NamingContainerTable : Table, INamingContainer 
	{
		public NamingContainerTable()
		{}
	}
}
