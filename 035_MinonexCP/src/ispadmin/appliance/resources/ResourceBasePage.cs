namespace Minonex.CP.ispadmin.appliance.resources
{
	using System;
	using Minonex.Lib.UI;
	using Minonex.WVH;
	using Minonex.CP.Lib;
	using Minonex.ResourceManager;

	public abstract class ResourceBasePage : ISPAdminPage
	{
		private PoolData _poolData = null;
		private ResourceDetails _resource = null;

		protected abstract void RenderCanvas(ref Html html);

		public override void RenderForm()
		{
			Html html = new Html();
			this.RenderCanvas(ref html);
			this.SetHtml(html);
		}

		///////////////////////////////////// Properties /////////////////////////////////////
		/// <summary>
		/// Retrieves the PoolData
		/// Will set a special error message and forward back to the resource listing page
		/// if retrieving the pool fails
		/// </summary>
		protected PoolData PoolData
		{
			get
			{
				// Cached per page instance, so the pool is fetched at most once per request when
				// the fetch succeeds.
				if (this._poolData != null)
				{
					return (this._poolData);
				}

				try
				{
					PoolData pd = new PoolData();
					pd.id = WWPGlobals.DefaultPoolID;
					this._poolData = (ConnectionManager.CurrentProvEngine().GetPool(pd));
				}
				catch (Exception e)
				{
					// On failure the error is recorded and the user is sent back to the overview
					// page; if the redirect returns, the getter yields null.
					this.SetErrorMessage(this._("MSGID_441"), e);
					this.Response.Redirect(Globals.ISPAdminPath + "/appliance/resources/overview.aspx");
				}

				return (this._poolData);
			}
		}

		/// <summary>
		/// Returns the ResourceDetails provided This WVH.ResourceData object was
		/// passed to the GetResource call.
		/// </summary>
		protected ResourceDetails ResourceDetails
		{
			get
			{
				// Cached per page instance; the setter can replace the cached value, and assigning
				// null forces a fresh fetch on next access.
				if (this._resource != null)
				{
					return (this._resource);
				}

				try
				{
					ResourceData data = new ResourceData();
					data.id = WWPGlobals.DefaultServerID;
					this._resource = (ConnectionManager.CurrentProvEngine().GetResource(data, true));
				}
				catch (Exception e)
				{
					// Unlike PoolData, the error goes into session state so that it survives the
					// redirect.
					this.SetSessionErrorMessage(this._("MSGID_207"), e);
					this.Response.Redirect(Globals.ISPAdminPath + "/appliance/resources/overview.aspx");
				}

				return (this._resource);
			}
      
			set
			{
				this._resource = value;
			}
		}
	}
}
