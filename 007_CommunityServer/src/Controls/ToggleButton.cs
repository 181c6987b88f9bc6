/*
 * Builds a two-state button out of three hyperlinks (on, off and processing) plus a hidden input
 * holding "1" or "0", and registers a startup script that wraps them in a client-side ToggleButton
 * object. The server learns of a change in one of two ways. On a postback, the hidden input is
 * posted under the control's UniqueID and LoadPostData compares it with IsOn; on a client
 * callback, the argument is "state:1" or "state:0". Both paths set IsOn and raise StateChanged.
 * Subclasses supply each link's content, the pre-templated layer lets markup templates replace the
 * defaults, and ToggleButton keeps IsOn in view state with Yes/No text.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;

using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public abstract class ToggleButtonBase : WrappedContentBase, ICallbackEventHandler, IPostBackDataHandler
	{
		/// <summary>
		/// These are created in BindDefaultContent and read in OnPreRender for their client IDs, so
		/// binding must have happened before PreRender.
		/// </summary>
		private HyperLink onLink;
		private HyperLink offLink;
		private HyperLink processingLink;
		/// <summary>
		/// Carries the state back to the server on postback; its value is "1" when on and "0" when
		/// off.
		/// </summary>
		private HtmlInputHidden state;

		#region Public Properties
		/// <summary>
		/// Gets or sets a value indicating if the control is in its 'on' state from initial load.
		/// </summary>
		protected abstract bool IsOn
		{
			// Subclasses decide where the state is stored. The callback and postback handlers
			// write it, and BindDefaultContent reads it to choose which link starts visible.
			get;
			set;
		}
		#endregion

		#region Public Properties

		public virtual string ButtonOnCssClass
		{
			// Unset class names read as empty strings and are applied to the links as-is.
			get { return (string)ViewState["ButtonOnCssClass"] ?? String.Empty; }   
			set { ViewState["ButtonOnCssClass"] = value; }
		}

		public virtual string ButtonOffCssClass
		{
			get { return (string)ViewState["ButtonOffCssClass"] ?? String.Empty; }
			set { ViewState["ButtonOffCssClass"] = value; }
		}

		public virtual string ButtonProcessingCssClass
		{
			get { return (string)ViewState["ButtonProcessingCssClass"] ?? String.Empty; }
			set { ViewState["ButtonProcessingCssClass"] = value; }
		}

		protected virtual string ButtonOnClientFunction
		{
			// Inserted unquoted into the startup script, so it must be a JavaScript expression
			// such as a function name; an empty value becomes null there.
			get { return (string)ViewState["ButtonOnClientFunction"] ?? String.Empty; }
			set { ViewState["ButtonOnClientFunction"] = value; }
		}

		protected virtual string ButtonOffClientFunction
		{
			get { return (string)ViewState["ButtonOffClientFunction"] ?? String.Empty; }
			set { ViewState["ButtonOffClientFunction"] = value; }
		}

		protected virtual bool EnableChangeStateCallback
		{
			// Without an explicit setting, callbacks are enabled exactly when some handler is
			// subscribed to StateChanged at the time this is read.
			get { object o = ViewState["EnableChangeStateCallback"]; return( (o != null) ? (bool)o : (StateChanged != null) ); }
			set { ViewState["EnableChangeStateCallback"] = value; }
		}
		#endregion

		#region Overridden Methods
		/// <summary>
		/// Each call builds a new template from the default off binder and child-control creator.
		/// The pre-templated subclass overrides this to prefer a template from markup.
		/// </summary>
		protected virtual ITemplate GetOffTemplate()
		{
			SingleBoundItemTemplate.DataBinder db = new SingleBoundItemTemplate.DataBinder(this.BindDefaultOffContent);
			SingleBoundItemTemplate.ChildControlCreator cc = new SingleBoundItemTemplate.ChildControlCreator(this.CreateDefaultOffContentControls);

			return new SingleBoundItemTemplate(db, cc);
		}

		protected virtual ITemplate GetOnTemplate()
		{
			SingleBoundItemTemplate.DataBinder db = new SingleBoundItemTemplate.DataBinder(this.BindDefaultOnContent);
			SingleBoundItemTemplate.ChildControlCreator cc = new SingleBoundItemTemplate.ChildControlCreator(this.CreateDefaultOnContentControls);

			return new SingleBoundItemTemplate(db, cc);
		}

		protected virtual ITemplate GetProcessingTemplate()
		{
			SingleBoundItemTemplate.DataBinder db = new SingleBoundItemTemplate.DataBinder(this.BindDefaultProcessingContent);
			SingleBoundItemTemplate.ChildControlCreator cc = new SingleBoundItemTemplate.ChildControlCreator(this.CreateDefaultProcessingContentControls);

			return new SingleBoundItemTemplate(db, cc);
		}

		/// <summary>
		/// Empty hooks; subclasses may add child controls to the template container here.
		/// </summary>
		protected virtual void CreateDefaultOffContentControls(Control control)
		{

		}

		protected virtual void CreateDefaultOnContentControls(Control control)
		{

		}

		protected virtual void CreateDefaultProcessingContentControls(Control control)
		{

		}

		protected abstract void BindDefaultOffContent(Control control, IDataItemContainer dataItemContainer);

		public abstract void BindDefaultOnContent(Control control, IDataItemContainer dataItemContainer);

		public abstract void BindDefaultProcessingContent(Control control, IDataItemContainer dataItemContainer);

		/// <summary>
		/// Builds the three links inside the given container and fills each with its template. It
		/// then sets the initial visibility from IsOn and adds the hidden state input last.
		/// </summary>
		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
			// build child controls
			onLink = new HyperLink();
			onLink.ID = "on";
			onLink.CssClass = ButtonOnCssClass;
			control.Controls.Add(onLink);

			offLink = new HyperLink();
			offLink.ID = "off";
			offLink.CssClass = ButtonOffCssClass;
			control.Controls.Add(offLink);

			processingLink = new HyperLink();
			processingLink.ID = "processing";
			processingLink.CssClass = ButtonProcessingCssClass;
			control.Controls.Add(processingLink);

			// load on template
			ITemplate onTemplate = GetOnTemplate();
			if(onTemplate != null)
			{
				// Each template is instantiated in its own data item over DataSource at index 0,
				// and that item is placed inside its link so the link wraps the content.
				WrappedControlDataItem onDataItem = new WrappedControlDataItem(DataSource, 0, 0);
				onTemplate.InstantiateIn(onDataItem);
				onLink.Controls.Add(onDataItem);
			}

			// load off template
			ITemplate offTemplate = GetOffTemplate();
			if(offTemplate != null)
			{
				WrappedControlDataItem offDataItem = new WrappedControlDataItem(DataSource, 0, 0);
				offTemplate.InstantiateIn(offDataItem);
				offLink.Controls.Add(offDataItem);
			}

			// load processing template
			ITemplate processingTemplate = GetProcessingTemplate();
			if(processingTemplate != null)
			{
				WrappedControlDataItem processingDataItem = new WrappedControlDataItem(DataSource, 0, 0);
				processingTemplate.InstantiateIn(processingDataItem);
				processingLink.Controls.Add(processingDataItem);
			}
			
			// "#" gives each link an href without leading to another page.
			offLink.NavigateUrl = onLink.NavigateUrl = processingLink.NavigateUrl = "#";

			// configure buttons
			if(IsOn)
			{
				// The hidden link is also absolutely positioned so it takes no space in the
				// layout; only the link matching IsOn shows.
				offLink.Attributes["style"] = "position: absolute; visibility: hidden;";
				onLink.Attributes["style"] = "position: static; visibility: visible;";
			}
			else
			{
				onLink.Attributes["style"] = "position: absolute; visibility: hidden;";
				offLink.Attributes["style"] = "position: static; visibility: visible;";
			}
			
			// The processing link always starts hidden, whatever the state.
			processingLink.Attributes["style"] = "position: absolute; visibility: hidden;";

			state = new HtmlInputHidden();
			control.Controls.Add(state);
			// Naming the input with UniqueID makes the browser post its value under the key
			// ASP.NET passes to LoadPostData.
			state.Name = this.UniqueID;
			state.Value = ( IsOn ) ? "1" : "0";
		}
		#endregion

		#region OnPreRender Method
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);


			// The embedded script resource defines the client-side ToggleButton constructor that
			// the startup script calls.
			CSControlUtility.Instance().RegisterClientScriptResource(this, typeof(ToggleButtonBase), "CommunityServer.Controls.Base.ToggleButtonBase.js");
			// Keyed by ClientID, so each instance registers one script, which assigns the object
			// to a global variable named after the ClientID. The callback reference takes
			// "'state:' + state" as its argument and is wrapped in new
			// Function('state','callback',...), so client code passes the new state and a
			// completion handler. JavaScript.Encode escapes it for the single-quoted string.
			CSControlUtility.Instance().RegisterStartupScript(
				this,
				typeof(ToggleButtonBase),
				this.ClientID,
				string.Format("<script type=\"text/javascript\">\n// <![CDATA[\n{0} = new ToggleButton('{0}','{1}','{2}','{3}','{4}',{5},{6},{7});\n// ]]>\n</script>",
					this.ClientID,
					onLink.ClientID,
					offLink.ClientID,
					processingLink.ClientID,
					state.ClientID,
					(string.IsNullOrEmpty(ButtonOnClientFunction)) ? "null" : ButtonOnClientFunction,
					(string.IsNullOrEmpty(ButtonOffClientFunction)) ? "null" : ButtonOffClientFunction,
					(EnableChangeStateCallback) ?  "new Function('state','callback','" + JavaScript.Encode(Page.ClientScript.GetCallbackEventReference(this, "'state:' + state", "callback", string.Empty)) + "')" : "null"
				),
				false
			);
		}
		#endregion

		#region IPostBackDataHandler Members
		/// <summary>
		/// Event fired when the state of the button has been changed
		/// </summary>
		public event EventHandler StateChanged;

		/// <summary>
		/// Shared by the callback path and the postback path.
		/// </summary>
		private void OnStateChanged(EventArgs e)
		{
			if(StateChanged != null)
				StateChanged(this, e);
		}
		#endregion

		#region ICallbackEventHandler Members
		/// <summary>
		/// ASP.NET calls RaiseCallbackEvent first, and that call stores the argument read here.
		/// </summary>
		string ICallbackEventHandler.GetCallbackResult()
		{
			if(_callbackArgument != null)
			{
				// "state:1" splits into "state" and "1". An argument with no colon, or with more
				// than one, gives a length other than 2 and falls through to the empty result.
				string [] args = _callbackArgument.Split( ':' );
				if(args.Length == 2)
				{
					switch(args[0])
					{
						case "state":
						{
							// Any value other than "1" turns the button off.
							IsOn = (args[1] == "1") ? true : false;

							OnStateChanged(EventArgs.Empty);

							// Echoes the stored state back to the client as "1" or "0".
							return( ( !IsOn ) ? "0" : "1" );
						}
					}
				}
			}

			// A missing or unrecognized argument changes nothing and returns an empty string.
			return( String.Empty );
		}

		private string _callbackArgument = null;
		void ICallbackEventHandler.RaiseCallbackEvent( string eventArgument )
		{
			_callbackArgument = eventArgument;
		}
		#endregion

		#region IPostBackDataHandler Members

		/// <summary>
		/// Any posted value other than "1" counts as off. Example: with IsOn false, a posted "1"
		/// sets IsOn true and returns true, so the page later calls RaisePostDataChangedEvent. A
		/// value matching the current state, or no posted value, returns false and raises nothing.
		/// </summary>
		public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			string currentValue = postCollection[postDataKey];
			if(currentValue != null && ((currentValue == "1") != IsOn))
			{
				IsOn = (currentValue == "1");
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// The page calls this only after LoadPostData returned true.
		/// </summary>
		public void RaisePostDataChangedEvent()
		{
			OnStateChanged(EventArgs.Empty);
		}

		#endregion
	}

	/// <summary>
	/// Lets page markup supply OnTemplate, OffTemplate and ProcessingTemplate as inner properties.
	/// Any left null falls back to a default template built from the same bind and create methods
	/// the base class uses.
	/// </summary>
	public abstract class PreTemplatedToggleButtonBase : ToggleButtonBase
	{
		#region Private Properties
		/// <summary>
		/// Set from markup or code; null means the default template is used.
		/// </summary>
		private ITemplate _onTemplate = null;
		private ITemplate _offTemplate = null;
		private ITemplate _processingTemplate = null;
		#endregion

		#region Public Properties
		/// <summary>
		/// Defines the ITemplate to be rendered as the 'on' content of the control, if defined and the control is rendered.
		/// </summary>
		[ Browsable(false), DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Description("Defines the ITemplate to be rendered as the 'on' content of the control, if defined and the control is rendered.") ]
		public virtual ITemplate OnTemplate
		{
			get{ return( this._onTemplate ); }
			set{ this._onTemplate = value; }
		}

		/// <summary>
		/// Defines the ITemplate to be rendered as the 'off' content of the control, if defined and the control is rendered.
		/// </summary>
		[ Browsable(false), DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Description("Defines the ITemplate to be rendered as the 'off' content of the control, if defined and the control is rendered.") ]
		public virtual ITemplate OffTemplate
		{
			get{ return( this._offTemplate ); }
			set{ this._offTemplate = value; }
		}

		/// <summary>
		/// Defines the ITemplate to be rendered as the 'processing' content of the control, if defined and the control is rendered.
		/// </summary>
		[ Browsable(false), DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Description("Defines the ITemplate to be rendered as the 'processing' content of the control, if defined and the control is rendered.") ]
		public virtual ITemplate ProcessingTemplate
		{
			get{ return( this._processingTemplate ); }
			set{ this._processingTemplate = value; }
		}
		#endregion

		#region Overridden Methods
		protected override ITemplate GetOnTemplate()
		{
			// A markup template fully replaces the default, so BindDefaultOnContent is not used
			// for that link.
			return( ( this.OnTemplate == null ) ? this.DefaultOnTemplate : this.OnTemplate );
		}

		protected override ITemplate GetOffTemplate()
		{
			return( ( this.OffTemplate == null ) ? this.DefaultOffTemplate : this.OffTemplate );
		}

		protected override ITemplate GetProcessingTemplate()
		{
			return( ( this.ProcessingTemplate == null ) ? this.DefaultProcessingTemplate : this.ProcessingTemplate );
		}

		/// <summary>
		/// Builds a new template on every read.
		/// </summary>
		protected virtual ITemplate DefaultOnTemplate
		{
			get
			{
				SingleBoundItemTemplate.DataBinder db = new SingleBoundItemTemplate.DataBinder(this.BindDefaultOnContent);
				SingleBoundItemTemplate.ChildControlCreator cc = new SingleBoundItemTemplate.ChildControlCreator(this.CreateDefaultOnContentControls);

				return( new SingleBoundItemTemplate(db, cc) );
			}
		}

		protected virtual ITemplate DefaultOffTemplate
		{
			get
			{
				SingleBoundItemTemplate.DataBinder db = new SingleBoundItemTemplate.DataBinder(this.BindDefaultOffContent);
				SingleBoundItemTemplate.ChildControlCreator cc = new SingleBoundItemTemplate.ChildControlCreator(this.CreateDefaultOffContentControls);

				return( new SingleBoundItemTemplate(db, cc) );
			}
		}

		protected virtual ITemplate DefaultProcessingTemplate
		{
			get
			{
				SingleBoundItemTemplate.DataBinder db = new SingleBoundItemTemplate.DataBinder(this.BindDefaultProcessingContent);
				SingleBoundItemTemplate.ChildControlCreator cc = new SingleBoundItemTemplate.ChildControlCreator(this.CreateDefaultProcessingContentControls);

				return( new SingleBoundItemTemplate(db, cc) );
			}
		}
		#endregion
	}

	/// <summary>
	/// Concrete toggle that shows localized "Yes" and "No" text, and "..." while processing, with
	/// its state kept in view state.
	/// </summary>
	public class ToggleButton : PreTemplatedToggleButtonBase
	{
		#region Private Methods
		protected override void BindDefaultOffContent(Control control, IDataItemContainer dataItemContainer)
		{
			// Each bind method adds a single literal to the container it is given.
			control.Controls.Add( new LiteralControl( ResourceManager.GetString( "No" ) ) );
		}

		public override void BindDefaultOnContent(Control control, IDataItemContainer dataItemContainer)
		{
			control.Controls.Add( new LiteralControl( ResourceManager.GetString( "Yes" ) ) );
		}

		public override void BindDefaultProcessingContent(Control control, IDataItemContainer dataItemContainer)
		{
			control.Controls.Add( new LiteralControl( "..." ) );
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets or sets a value indicating if this control is currently on
		/// </summary>
		protected override bool IsOn
		{
			// An unset view state entry reads as off.
			get { object o = ViewState["IsOn"]; return( (o != null) ? (bool)o : false ); }
			set{ ViewState["IsOn"] = value; }
		}

		/// <summary>
		/// Gets or sets the value of the toggeled button
		/// </summary>
		public bool Value
		{
			// Public alias over the protected IsOn, so pages can read or set the state.
			get { return( this.IsOn ); }
			set{ this.IsOn = value; }
		}

		/// <summary>
		/// A Javascript function to execute when the button is toggled 'on'
		/// </summary>
		public string OnClientFunction 
		{
			// Exposes the protected base setting publicly; the value must be a script expression,
			// not markup.
			get{ return( this.ButtonOnClientFunction ); }
			set{ this.ButtonOnClientFunction = value; }
		}

		/// <summary>
		/// A Javascript function to execute when the button is toggled 'off'
		/// </summary>
		public string OffClientFunction 
		{
			get{ return( this.ButtonOffClientFunction ); }
			set{ this.ButtonOffClientFunction = value; }
		}
		#endregion
	}
}
