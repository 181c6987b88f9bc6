/*
 * Pager control that changes pages through client script callbacks and returns its own re-rendered
 * markup as the callback result. CreateControlHierarchy adds a CallbackManager child and a hidden
 * input holding the page index ahead of the base hierarchy. OnPreRender emits a startup script
 * that builds a client object from the callback reference. A callback runs RaiseCallbackEvent,
 * which sets PageIndex, rebinds and fires PageIndexChanged. If child controls are being built at
 * that moment, that work is deferred to EnsureChildControls. On ordinary postbacks, LoadPostData
 * reads the hidden input back into PageIndex.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Specialized;
using Valbeto.Glow;
using System.ComponentModel;

namespace CommunityServer.Controls
{
	public class CallbackPager : PreTemplatedPagerBase, Valbeto.Glow.ICallbackEventHandler, IPostBackDataHandler
	{
		/// <summary>
		/// Holder for the PagedContent template. AddContentControls creates it only when a template
		/// is set, and CreateControlHierarchy fills it.
		/// </summary>
		private Control _pagedContentControl = null;
		private CallbackManager _callbackManager;
		/// <summary>
		/// True only while CreateChildControls runs; RaiseCallbackEvent checks it to decide whether
		/// to defer its work.
		/// </summary>
		private bool _creatingChildControls;
		/// <summary>
		/// Set by a deferred callback and consumed once by EnsureChildControls.
		/// </summary>
		private bool _raiseDelayedCallbackEvent;
		/// <summary>
		/// Page index of the last bind; DataBind skips binding when PageIndex still equals it.
		/// </summary>
		private int _pageIndex = -1;
		private ITemplate _pagedContent;
		protected string _callbackArgument;

		[Description("Defines the ITemplate to be rendered as the paged content of the control.")]
		[DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
		public virtual ITemplate PagedContent { get { return _pagedContent; } set { _pagedContent = value; } }

		public override void DataBind()
		{
			// Binds once per page change: with _pageIndex 2 and PageIndex 2 the call does nothing,
			// and nothing binds while Controls is read-only.
			if (!Controls.IsReadOnly && _pageIndex != PageIndex)
			{
				_pageIndex = PageIndex;
				base.DataBind();
			}
		}

		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
			// The summary needs at least one page, while the navigation items need two or more.
			// Navigation items are added in the order first, previous, individual pages, next,
			// last.
			if (ShowTotalSummary && TotalPages > 0)
				BindTotalSummary(control);

			if (ShowPagerItems && TotalPages > 1)
			{
				if (ShowFirst)
					BindFirst(control);

				if (ShowPrevious)
					BindPrevious(control);

				if (ShowIndividualPages)
					BindPages(control);

				if (ShowNext)
					BindNext(control);

				if (ShowLast)
					BindLast(control);
			}
		}

		protected override void EnsureChildControls()
		{
			base.EnsureChildControls();

			// Finishes a callback that arrived during child control creation. The flag is cleared
			// before binding so the work runs only once.
			if (_raiseDelayedCallbackEvent)
			{
				_raiseDelayedCallbackEvent = false;
				DataBind();
				PageIndexChanged(this, new PagerEventArgs(PageSize, PageIndex, TotalRecords));
			}
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			RecreateChildControlsOnDataBind = ConfigurationTriState.Always;
		}

		protected override void CreateChildControls()
		{
			_creatingChildControls = true;
			base.CreateChildControls();
			_creatingChildControls = false;
		}

		protected override void CreateControlHierarchy()
		{
			if (_callbackManager == null)
				_callbackManager = new CallbackManager(this);

			Controls.Add(_callbackManager);
			// The hidden field is named by UniqueID, which is the key under which ASP.NET passes
			// its posted value to LoadPostData.
			Controls.Add(new LiteralControl(String.Format("<input type=\"hidden\" name=\"{0}\" value=\"{1}\" />", UniqueID, PageIndex)));

			base.CreateControlHierarchy();

			// The holder exists only if AddContentControls ran with a template set, so both checks
			// guard the instantiation.
			if (PagedContent != null && _pagedContentControl != null)
			{
				PagedContent.InstantiateIn(_pagedContentControl);
			}
		}

		protected override void AddContentControls()
		{
			if (PagedContent != null)
			{
				_pagedContentControl = new WrappedControlDataItem(this, 0, 0);
				Controls.Add(_pagedContentControl);
			}

			base.AddContentControls();
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			ClientScripts.RegisterScriptsForCommon(this);
			CSControlUtility.Instance().RegisterClientScriptResource(this, typeof(CallbackPager), "CommunityServer.Controls.Pagers.CallbackPager.js");
			// The client object is stored as window.<ClientID>. It receives the container div id
			// written by Render and a callback reference whose argument variable is page, so the
			// GoToPage links can reach it.
			CSControlUtility.Instance().RegisterStartupScript(this, typeof(CallbackPager), ClientID, String.Format("<script type=\"text/javascript\">\n// <![CDATA[\nwindow.{0} = new CallbackPager('{0}','{1}','{2}');\n// ]]>\n</script>", ClientID, ClientID + "_Container", _callbackManager.GetCallbackEventReference(this, "page", "callback", string.Empty, "errorCallback", false)), false);

		}

		protected override string GetPageNavigateUrl(int pageIndex)
		{
			// Example: index 3 on a control with ClientID p1 gives javascript:p1.GoToPage(3).
			return String.Format("javascript:{0}.GoToPage({1})", ClientID, pageIndex);
		}

		#region ICallbackEventHandler Members

		string Valbeto.Glow.ICallbackEventHandler.GetCallbackResult()
		{
			using (StringWriter sw = new StringWriter())
			using (HtmlTextWriter htw = new HtmlTextWriter(sw))
			{
				// Omits the container div, which already exists on the page from the full render.
				Render(htw, false);
				return sw.ToString();
			}
		}

		void Valbeto.Glow.ICallbackEventHandler.RaiseCallbackEvent(string argument)
		{
			// The argument is one-based, so "3" selects PageIndex 2. Int32.Parse throws on a
			// non-integer argument.
			int newIndex = Int32.Parse(argument) - 1;
			PageIndex = newIndex;

			// Child controls are still being built here, so binding now would run against a
			// partial hierarchy; EnsureChildControls finishes the work afterwards.
			if (_creatingChildControls)
			{
				_raiseDelayedCallbackEvent = true;
				return;
			}

			DataBind();

			PageIndexChanged(this, new PagerEventArgs(PageSize, PageIndex, TotalRecords));
		}

		#endregion

		protected override void Render(HtmlTextWriter writer)
		{
			Render(writer, true);
		}

		protected virtual void Render(HtmlTextWriter writer, bool renderContainer)
		{
			// The div id is ClientID plus _Container, matching the id given to the client script.
			if (renderContainer)
				writer.Write("<div id=\"" + ClientID + "_Container\">");

			base.Render(writer);

			if (renderContainer)
				writer.Write("</div>");
		}

		protected override int GetInitialPageIndex()
		{
			// Same starting value as _pageIndex.
			return - 1;
		}

		#region IPostBackDataHandler Members

		bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			// During a callback the index comes from RaiseCallbackEvent, so the hidden field is
			// ignored. Int32.Parse throws if the field is missing or not an integer. Only a
			// changed value returns true.
			if (_callbackManager == null || !_callbackManager.IsCallback)
			{
				int value = Int32.Parse(postCollection[postDataKey]);
				if (value != PageIndex)
				{
					PageIndex = value;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Nothing to raise; LoadPostData has already applied the new index.
		/// </summary>
		void IPostBackDataHandler.RaisePostDataChangedEvent()
		{
		}

		#endregion

	}
}
