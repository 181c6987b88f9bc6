namespace Minonex.CP.ispadmin.sites
{
	using System;
	using Minonex.Lib.UI;

	/// <summary>Toolbar of the organization the site pages work on: edit it, its services, add a service.</summary>
	public class SingularToolbar : IEToolbar
	{
		public SingularToolbar()
		{
			MenuPosition = Position.Left;
			NeedSeparator = true;
		}

		protected override void OnInit(EventArgs e)
		{
			AddItem(_("MSGID_31"), "edit_org.aspx", "edit");
			AddItem(_("MSGID_23"), "service_list.aspx", "services");
			AddItem("Add Service", "add_svc.aspx", "addservice");
		}
	}
}
