/*
 * Sets up a left-positioned toolbar with a separator and an IsAllocation flag that starts false,
 * routing its toolbar commands to OnToolbarCommand.
 */
namespace Minonex.CP.ispadmin.rm.capacity
{
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using Minonex;
	using Minonex.WVH;
	using Minonex.ResourceManager;
	using Minonex.Lib.UI;
	using Minonex.CP.Lib;

	public class CapacitySingularToolbar : IEToolbar
	{
		public bool IsAllocation;

		public CapacitySingularToolbar()
		{
			ToolbarCommand += new CommandEventHandler(OnToolbarCommand);
			MenuPosition = Position.Left;		
			NeedSeparator = true;
			IsAllocation = false;
		}

		private void OnToolbarCommand(object sender, CommandEventArgs e)
		{
			switch (e.CommandName)
			{
				case "edit":
					{

					}		
					break;
			}
		}
    }
}
