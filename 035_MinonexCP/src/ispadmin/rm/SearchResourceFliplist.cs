/*
 * Defines the columns of the resource search list, bound to the column names of the table built by
 * SearchResourceDataSource. Resource, pool and child role names link to their overview pages,
 * while state and service appear as text and icons. An actions column keyed on ResourceID offers a
 * summary view and, for system users, management, and its commands go to ParentCommandHandler.
 */
namespace Minonex.CP.ispadmin.rm
{
	using System;
	using System.Web.UI.WebControls;
    using Minonex.Lib.DataBase;
    using Minonex.Lib.UI;
    using Minonex.Lib.UI.Fliplist;
	using Minonex.WVH;
	using Minonex.CP;
	using Minonex.CP.Lib;
	using Minonex.CP.services;
	using Minonex.Suspendable;
	using Minonex.ResourceManager;
	using Action = Minonex.Lib.UI.Fliplist.Action;

	public class SearchResourceFliplist : Fliplist
	{
		/// <summary>
		/// Read only in OnInit, so it has to be set before the control initialises; false drops the
		/// pool column.
		/// </summary>
		public bool DisplayPool = true;

		protected override void OnInit(EventArgs e)
		{
			Title = _("MSGID_50");

			HLinkColumn resource_name = new HLinkColumn("ResourceName", _("MSGID_1035"));
			resource_name.DataNavigateUrlField="ResourceID"; 
			resource_name.DataNavigateUrlFormatString="../server/resource_overview.aspx?ResourceID={0}"; 
			AddColumn(resource_name,true, true,false);

			if(DisplayPool)
			{
				HLinkColumn pool_name = new HLinkColumn("PoolName", _("MSGID_617"));
				pool_name.DataNavigateUrlField="PoolID"; 
				pool_name.DataNavigateUrlFormatString="../pool/pool_overview.aspx?PoolID={0}"; 
				AddColumn(pool_name,true, true, false);
			}
			AddColumn("ResourceState", _("MSGID_699"), false, false, false);
			HLinkColumn parent_name = new HLinkColumn("ChildRoleName",_("MSGID_990")); 
			// Links to the reseller overview looked up by name; the cell is empty for free or
			// shared resources.
			parent_name.DataNavigateUrlField="ChildRoleName"; 
			parent_name.DataNavigateUrlFormatString="../../reseller/overview.aspx?ResellerName={0}"; 
			AddColumn(parent_name,true, true, false);

            IconsColumn service = new IconsColumn("ResourceService", _("MSGID_980"));
			AddColumn(service, false,false, false);
            // ACTIONS
            ActionsColumn actions = new ActionsColumn("ResourceID", _("MSGID_892"));
            actions.Actions += Action.VIEW_SUMMARY;
            if (CP.Lib.Globals.IsSystems)
            {
                actions.Actions += Action.MANAGE;
            }
            actions.Command += new CommandEventHandler(ParentCommandHandler);
            actions.ItemStyle.Width=new Unit(120, UnitType.Pixel);
            AddColumn(actions);

		}
	}
       
}
