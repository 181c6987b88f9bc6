/*
 * Read-only variant of the edit page. It reuses EditDSNPage's loading from datasource_info, but
 * shows the form in overview mode with its own title and no buttons.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;

namespace Minonex.Services.ODBC
{
	public class OverviewDSNPage : EditDSNPage
	{
		protected override string FormTitle
		{
			get 
			{
				return _("MSGID_WVH_D63445F");
			}
		}
		protected override FormTableMode FormMode
		{
			get
			{
				return FormTableMode.OverviewMode;
			}
		}
		protected override bool FormHasButtons
		{
			get
			{
				return false;
			}
		}
		
	}
}
