using System;
using System.ComponentModel;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Provides a base Control to inherit from when controls need the functionality of
	/// toggling the content of a named area using javascript. Subclasses are free
	/// to control the exact HTML markup that represents the header of that content area
	/// (through the use of the <see cref="HeaderTemplate"/> property), and a HTML element/control
	/// to toggle the content (through javascript).
	/// </summary>
  [ParseChildren(true)]
	public abstract class CollapsableAreaBase : WrappedContentBase, ICallbackEventHandler
	{ 
		private WrappedControlDataItem _contentContainer;
		private ITemplate _header; private ITemplate _content;
		private string _callbackArgument;

		/// <summary>
		/// Defines the display and content of the header. The <see cref="WrappedContentBase.DataSource"/> can be bound.
		/// </summary>
		[Description("Header of the collapseable area")]
		[DefaultValue(null)]
    [Browsable(false), PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ITemplate HeaderTemplate
		{
			get { return this._header; }
			set { this._header = value; }
		}

		/// <summary>
		/// Defines the display and content of the body of the collapsable area. The <see cref="WrappedContentBase.DataSource"/> can be bound.
		/// </summary>
		[Description("Content of the collaseable area")]
		[DefaultValue(null)]
    [Browsable(false), PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ITemplate ContentTemplate
		{
			get { return this._content; }
			set { this._content = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the header links should respond to double click
		/// events.
		/// </summary>
		public virtual bool EnableHeaderDblClickToggle
		{
			// Double-click toggling is on unless it is set to false.
			get { object o = this.ViewState["EnableHeaderDblClickToggle"]; return ((o != null) ? (bool)o : true); }
			set { this.ViewState["EnableHeaderDblClickToggle"] = value; }
		}

    /// <summary>
    /// Gets or sets the ID of the button that controls the toggling.
    /// </summary>
    public virtual string ToggleButtonId
    {
      get { return ((string)ViewState["ToggleButtonId"]) ?? string.Empty; }
      set { ViewState["ToggleButtonId"] = value; }
    }

    /// <summary>
    /// Gets or sets the CSS class name used for the toggle button when the area is collapsed.
    /// </summary>
	  public virtual string ToggleCollapsedCssClass
	  {
	    get { return ((string)ViewState["ToggleCollapsedCssClass"]) ?? string.Empty; }
      set { ViewState["ToggleCollapsedCssClass"] = value; }
	  }

    /// <summary>
    /// Gets or sets the CSS class name used for the toggle button when the area is expanded.
    /// </summary>
    public virtual string ToggleExpandedCssClass
    {
      get { return ((string)ViewState["ToggleExpandedCssClass"]) ?? string.Empty; }
      set { ViewState["ToggleExpandedCssClass"] = value; }
    }

		/// <summary>
		/// Gets or sets the CSS class name used for an expanded header.
		/// </summary>
		/// <remarks>
		/// This property is read/write.
		/// </remarks>
		public virtual string HeaderExpandedCssClass
		{
			get { return ((string)ViewState["HeaderExpandedCssClass"]) ?? string.Empty; }
			set { ViewState["HeaderExpandedCssClass"] = value; }
		}

		/// <summary>
		/// Gets or sets the CSS class name used for a collapsed header.
		/// </summary>
		/// <remarks>
		/// This property is read/write.
		/// </remarks>
		public virtual string HeaderCollapsedCssClass
		{
			get { return ((string)ViewState["HeaderCollapsedCssClass"]) ?? string.Empty; }
			set { ViewState["HeaderCollapsedCssClass"] = value; }
		}


		/// <summary>
		/// Gets or sets the CSS class name used for a header while it is processing.
		/// </summary>
		/// <remarks>
		/// This property is read/write.
		/// </remarks>
		public virtual string HeaderProcessingCssClass
		{
			get { return ((string)ViewState["HeaderProcessingCssClass"]) ?? string.Empty; }
			set { ViewState["HeaderProcessingCssClass"] = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether or not when pressing the Toggle button, the header should animate with a CSS animation (if one is supplied by the skin)
		/// </summary>
		/// <remarks>
		/// This property is read/write.
		/// </remarks>
		public virtual bool EnableHeaderProcessingAnimation
		{
			// The processing animation is on unless it is set to false.
			get { object o = this.ViewState["EnableHeaderProcessingAnimation"]; return ((o != null) ? (bool)o : true); }
			set { ViewState["EnableHeaderProcessingAnimation"] = value; }
		}

  	/// <summary>
		/// Gets or sets a value indicating if a collapse callback will occur.
		/// </summary>
		/// <value>
		/// A value indicating if a collapse callback will occur.
		/// </value>
		/// <remarks>
		/// This property defaults to <c>false</c> if no handler is subscribed to <see cref="Collapse"/>.
		/// </remarks>
		protected virtual bool EnableCollapseCallback
		{
			get
			{
				object o = this.ViewState["EnableCollapseCallback"];

				// With no stored value, the callback is enabled only when someone subscribes to
				// Collapse.
				return ((o != null) ? (bool)o : (Collapse != null));
			}
			set { this.ViewState["EnableCollapseCallback"] = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating if an expand callback will occur.
		/// </summary>
		/// <value>
		/// A value indicating if an expand callback will occur.
		/// </value>
		/// <remarks>
		/// This property defaults to <c>false</c> if no handler is subscribed to <see cref="Expand"/>.
		/// </remarks>
		protected virtual bool EnableExpandCallback
		{
			get
			{
				object o = this.ViewState["EnableExpandCallback"];

				// With no stored value, the callback is enabled only when someone subscribes to
				// Expand.
				return ((o != null) ? (bool)o : (Expand != null));
			}
			set { this.ViewState["EnableExpandCallback"] = value; }
		}

		/// <summary>
		/// Gets a value indicating if the area is expanded.
		/// </summary>
		/// <value>
		/// A value indicating if the area is expanded.
		/// </value>
		/// <remarks>
		/// This property is abstract since subclasses are responsible for persisting their collapsed/expanded state.
		/// </remarks>
		protected abstract bool IsExpanded { get; set; }

		/// <summary>
		/// Gets and set the parameter passed into the <see cref="Collapse"/> and <see cref="Expand"/> events.
		/// </summary>
		/// <value>
		/// A parameter passed into the <see cref="Collapse"/> and <see cref="Expand"/> events.
		/// </value>
		/// <remarks>
		/// This property is abstract since subclasses are responsible for persisting their parameter state.
		/// </remarks>
		protected abstract string Parameter { get; set; }

		/// <summary>
		/// Gets a value indicating whether collapse/expand functionality is enabled.
		/// </summary>
		/// <value>
		/// A value indicating whether collapse/expand functionality is enabled.
		/// </value>
		/// <remarks>
		/// This property is abstract since subclasses are responsible for determining if the collapse/expand functionality should be enabled (normally based on the presence of certain properties).
		/// </remarks>
		protected abstract bool EnableCollapseExpand { get; }

		/// <summary>
		/// Executes before the control is rendered.
		/// </summary>
		/// <remarks>
		/// The implementation sets the visible state of any controls specified in <see cref="ToggleButtonId"/> and attaches the JavaScript needed for the toggling.
		/// </remarks>
		protected override void OnPreRender(EventArgs e)
		{
			IButton button = CSControlUtility.Instance().FindButtonControl(this, ToggleButtonId);
			
			if (button != null)
			{
				if (EnableCollapseExpand && this.Visible)
				{
          button.Attributes["onclick"] = string.Format("if ({0}.IsExpanded) {{ {0}.Collapse(); this.className='{1}'; }} else {{ {0}.Expand(); this.className='{2}' }}; return false;", this.ClientID, this.ToggleCollapsedCssClass, this.ToggleExpandedCssClass);
          // The server-side class is set from the current state so the first render agrees with
          // the class the client handler will switch to.
          if(IsExpanded)
            button.Attributes["class"] = this.ToggleExpandedCssClass;
          else
            button.Attributes["class"] = this.ToggleCollapsedCssClass;
				}
				else
				{
					// Undo any collapse logic since this control is either not visible or not intended to be collapsible
					button.Visible = false;
				}
			}

			// The base call comes last so the toggle button's attributes are already set when
			// pre-render continues.
			base.OnPreRender(e);
		}

		/// <summary>
		/// Executed when there is no content template specified for this instance of the server control.
		/// </summary>
		/// <param name="control">The control that will normally contain the content template, which is not the default case.</param>
		/// <param name="dataItemContainer">A IDataItemContainer</param>
		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
			// The header and content ids are ClientID plus "_Header" and "_Content", for example
			// "ctl00_Area_Header"; the client script must use the same suffixes.
			control.Controls.Add(new LiteralControl(string.Format("<div id=\"{0}_Header\" class=\"{1}\">", this.ClientID, (EnableCollapseExpand && !IsExpanded) ? HeaderCollapsedCssClass : HeaderExpandedCssClass)));
			if (this.HeaderTemplate != null)
			{
				// Header and content both bind the same DataSource as item 0, so template
				// expressions see one data item.
				WrappedControlDataItem header = new WrappedControlDataItem(DataSource, 0, 0);
				this.HeaderTemplate.InstantiateIn(header);
				control.Controls.Add(header);
			}
			// A collapsed area is still rendered with its content, only hidden with display:none,
			// unless an expand callback replaces it later.
			control.Controls.Add(new LiteralControl(string.Format("</div><div id=\"{0}_Content\"{1}>", this.ClientID, (EnableCollapseExpand && !IsExpanded) ? " style=\"display:none;\"" : "")));
			if (this.ContentTemplate != null)
			{
				// The content container is kept in a field so GetCallbackResult can render it
				// again during an expand callback.
				_contentContainer = new WrappedControlDataItem(DataSource, 0, 0);
				
				this.ContentTemplate.InstantiateIn(_contentContainer);
				control.Controls.Add(_contentContainer);
			}
			control.Controls.Add(new LiteralControl("</div>"));

			// The script resource is registered even when toggling is disabled; only the startup
			// object depends on EnableCollapseExpand.
			CSControlUtility.Instance().RegisterClientScriptResource(this, typeof(CollapsableAreaBase), "CommunityServer.Controls.Base.CollapsableAreaBase.js");
			if (EnableCollapseExpand)
			{
				// Single quotes in Parameter are escaped because it goes inside a quoted
				// JavaScript literal. The callback argument is built on the client as
				// "mode:isLoaded:parameter", for example "expanded:0:abc", and GetCallbackResult
				// parses that same format.
				CSControlUtility.Instance().RegisterStartupScript(this, typeof(CollapsableAreaBase), ClientID, string.Format("<script type=\"text/javascript\">\n// <![CDATA[\nwindow.{0}=new CollapsableArea('{0}','{1}',{2},{3},{4},{5},'{6}','{7}','{8}',{9},new Function('mode','isLoaded','parameter','callback','{10}'));\n// ]]>\n</script>", this.ClientID, Parameter.Replace("'", "\\'"), (IsExpanded) ? "1" : "0", (EnableHeaderDblClickToggle) ? "1" : "0", (EnableCollapseCallback) ? "1" : "0", (EnableExpandCallback) ? "1" : "0", HeaderExpandedCssClass, HeaderCollapsedCssClass, HeaderProcessingCssClass, (EnableHeaderProcessingAnimation) ? "1" : "0", CommunityServer.Components.JavaScript.Encode(Page.ClientScript.GetCallbackEventReference(this, "mode + ':' + isLoaded + ':' + parameter", "callback", ""))), false);
			}
		}

		#region ICallbackEventHandler Members

		/// <summary>
		/// This returns the HTML of the content when an expand callback reports that the content is
		/// not loaded yet. In every other case it returns an empty string.
		/// </summary>
		string ICallbackEventHandler.GetCallbackResult()
		{
			if (_callbackArgument != null)
			{
				// The split is limited to 3 parts so a parameter that contains ':' stays whole;
				// "expanded:0:a:b" gives the parameter "a:b".
				string[] parts = _callbackArgument.Split(new char[] { ':' }, 3);

				// An argument with fewer than three parts, or an unknown mode, changes no state.
				if (parts.Length == 3)
				{
					switch (parts[0])
					{
						case "collapsed":

							// Parameter is set before IsExpanded and before the event, so handlers
							// see the value sent by the client.
							Parameter = parts[2];

							IsExpanded = false;
							OnCollapse(new EventArgs());
							break;

						case "expanded":

							Parameter = parts[2];

							IsExpanded = true;
							OnExpand(new EventArgs());

							// isLoaded "1" means the browser already has the content, so there is
							// nothing to send back.
							if (parts[1] != "1" && _contentContainer != null)
							{
								StringWriter sw = new StringWriter();
								HtmlTextWriter htmlWriter = new HtmlTextWriter(sw);
								_contentContainer.RenderControl(htmlWriter);
								return sw.ToString();
							}
							break;
					}

					return "";
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Only the raw argument is stored here; all of the work happens in GetCallbackResult,
		/// which runs after this call.
		/// </summary>
		void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
		{
			_callbackArgument = eventArgument;
		}

		#endregion

		/// <summary>
		/// Raised when the control is going to be collapsed.
		/// </summary>
		public event EventHandler Collapse;

		/// <summary>
		/// Raises the <see cref="Collapse"/> event.
		/// </summary>
		/// <param name="e">The event arguments.</param>
		private void OnCollapse(EventArgs e)
		{
			if (Collapse != null)
			{
				Collapse(this, e);
			}
		}

		/// <summary>
		/// Raised when the control is going to be expanded.
		/// </summary>
		public event EventHandler Expand;

		/// <summary>
		/// Raises the <see cref="Expand"/> event.
		/// </summary>
		/// <param name="e">The event arguments.</param>
		private void OnExpand(EventArgs e)
		{
			if (Expand != null)
			{
				Expand(this, e);
			}
		}
	}
}
