/*
 * Base for markup controls that carry overrides for a query. Subclasses copy their explicitly set
 * values onto a query object in ApplyQueryOverrides. The base keeps paging settings in ViewState,
 * can take its page index from a pager found by ID, and holds at most one nested query
 * implementation. It renders nothing.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Controls
{
	public abstract class QueryOverrideBase : Control
	{
		private QueryImplementationBase _queryImplementation = null;

		private IPager _pager = null;

		public abstract void ApplyQueryOverrides(object query);
		[
			 Description("Defines an override of the default query implementation"),
			 Browsable(false),
			 DefaultValue((string)null)
		 ]

		public virtual QueryImplementationBase QueryImplementation
		{
			get
			{
				return this._queryImplementation;
			}
			set
			{
				this._queryImplementation = value;
			}
		}

		public bool HasQueryImplementation
		{
			get
			{
				// Child controls are ensured first, so a query implementation parsed from markup
				// has been assigned before the check.
				this.EnsureChildControls();
				return this.QueryImplementation != null;
			}
		}

		public string PagerID
		{
			get
			{
				return (string)(this.ViewState["PagerID"] ?? string.Empty);
			}
			set
			{
				this.ViewState["PagerID"] = value;
			}
		}

		public IPager Pager
		{
			get
			{
				// The pager is looked up by PagerID once and then cached. Assigning Pager also
				// records the control's ID, so the value must be a Control.
				if (this._pager == null && !string.IsNullOrEmpty(this.PagerID))
					this._pager = CSControlUtility.Instance().FindControl(this, this.PagerID) as IPager;

				return this._pager;
			}
			set
			{
				this._pager = value;
				this.PagerID = ((Control)this._pager).ID;
			}
		}

		public int PageIndex
		{
			get
			{
				// An attached pager takes precedence over the stored value; with neither, -1 is
				// returned.
				if (this.Pager != null)
					return this.Pager.PageIndex;

				object obj = this.ViewState["PageIndex"];

				if (obj != null)
					return (int)obj;

				return -1;
			}
			set
			{
				this.ViewState["PageIndex"] = value;

				if (this.Pager != null)
					this.Pager.PageIndex = value;
			}
		}

		public int PageSize
		{
			get
			{
				object obj = this.ViewState["PageSize"];

				if (obj != null)
					return (int)obj;

				return -1;
			}
			set
			{
				this.ViewState["PageSize"] = value;
			}
		}

		protected bool HasPageSize
		{
			get
			{
				return (this.ViewState["PageSize"] != null);
			}
		}

		protected bool HasPageIndex
		{
			get
			{
				// Counts as set when a pager exists even if no index was stored, since PageIndex
				// then reads from the pager.
				return (this.ViewState["PageIndex"] != null || this.Pager != null);
			}
		}

		protected override void AddParsedSubObject(object obj)
		{
			if (obj is QueryImplementationBase)
			{
				// Re-adding the same instance is allowed; a second, different implementation
				// throws.
				if (this.QueryImplementation != null && ((object)this.QueryImplementation) != obj)
					throw new InvalidOperationException("A query override can contain only a single query implementation override");

				this.QueryImplementation = (QueryImplementationBase)obj;
			}

			base.AddParsedSubObject(obj);
		}

		protected override void Render(HtmlTextWriter writer)
		{
		}
	}
}
