/*
 * Renders the resource-limits page. RenderForm installs a toolbar and help topic, then builds the
 * canvas. The canvas asks the provisioning engine for the default pool's capacity and appends one
 * quota table per reseller service that has content. Pool loading goes through the inherited
 * PoolData property.
 */
namespace Minonex.CP.ispadmin.appliance.resources
{
	using System;

	using Minonex.Lib.UI;
	using Minonex.Lib.UI.FormTable;
	using Minonex.WVH;
	using Minonex.CP.Lib;
	using Minonex.CP.ispadmin.rm;

	public class overview : ResourceBasePage
	{
		/// <summary>
		/// Overrides the base RenderForm so the toolbar and help id are set first; the three
		/// rendering steps after that match the base version.
		/// </summary>
		public override void RenderForm()
		{
			ResourceEditSingularToolbar wt = new ResourceEditSingularToolbar();
			this.SetDiveInToolbar(wt);
			this.HelpId = "appliance_about_resource_limits";

			Html html = new Html();
			this.RenderCanvas(ref html);
			this.SetHtml(html);
		}

		/// <summary>
		/// Performs the rendering-specific logic for outputting information about 
		/// resources which are reachable by reseller(s).
		/// </summary>
		/// <param name="html">the html.</param>
		protected override void RenderCanvas(ref Html html)
		{
			try
			{
				IProvEngine ispEngine = ConnectionManager.CurrentProvEngine();
				// PoolData is cached in the base class. If loading it fails there, an error
				// message is set and the response is redirected.
				ResellerServiceInfo[] pblciArray = ispEngine.GetPoolCapacity(this.PoolData);

				foreach (ResellerServiceInfo serviceInfoList in pblciArray)
				{
					ResellerServiceInfo_QuotaTable threeColTable =
						new ResellerServiceInfo_QuotaTable(serviceInfoList);
					threeColTable.ShowAvailable = false;

					// Empty tables are skipped together with their trailing line break, so
					// services with nothing to show leave no blank gap.
					if (!(threeColTable.IsEmpty))
					{
						html += (threeColTable);
						html += (HtmlUtil.Br());
					}
				}
			}
			catch (Exception e)
			{
				// An engine failure ends the loop early, but tables already appended stay in html
				// and are still shown.
				this.SetErrorMessage(this._("MSGID_477"), e);
			}
		}
	}

	/// <summary>
	/// Overrides the default Toolbar widget with our own version
	/// </summary>
	internal class ResourceEditSingularToolbar : IEToolbar
	{
		public ResourceEditSingularToolbar()
		{
			this.MenuPosition = Position.Left;
			this.NeedSeparator = true;
		}

		protected override void OnInit(EventArgs e)
		{
			// Users who are not ISP get the toolbar without any items.
			if (Globals.IsISP)
			{
				this.AddItem(this._("MSGID_31"), "edit.aspx", "edit");
			}
		}
	}
}
