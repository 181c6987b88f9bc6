/*
 * Base for content that shows a not-loaded template first and swaps in the real content once a
 * client callback or postback asks for it. A CallbackManager child and a startup script wire up
 * the client object. The callback argument and a loaded flag travel back in a hidden field as
 * "true:argument". LoadPostData restores that state, and RaisePostDataChangedEvent rebuilds the
 * children and raises LoadContent. RaiseCallbackEvent marks the content loaded, data-binds and
 * raises LoadContent. If it arrives while children are being created, that work waits until
 * EnsureChildControls finishes.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Security;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using Valbeto.Glow;

namespace CommunityServer.Controls
{
    public abstract class DelayedContentBase : PreTemplatedWrappedContentBase, Valbeto.Glow.ICallbackEventHandler, IPostBackDataHandler
    {
        #region Variables

        private string _contentArgument = string.Empty;
        private bool _creatingChildControls;
        /// <summary>
        /// Set when a callback arrives during CreateChildControls; EnsureChildControls reads and
        /// clears it.
        /// </summary>
        private bool _raiseDelayedCallbackEvent;
        private bool _contentLoaded;
        private CallbackManager _callbackManager;

        #endregion

        #region Constructors

        protected DelayedContentBase()
            : base()
        {
        }

        #endregion

        protected abstract void BindDefaultNotLoadedContent(Control control, IDataItemContainer dataItemContainer);
        protected abstract bool GetLoadImmediately();



        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Asks the base to recreate child controls on every DataBind, so a DataBind after a
            // callback can build the loaded content in place of the not-loaded template.
            this.RecreateChildControlsOnDataBind = ConfigurationTriState.Always;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The client script needs a container id; with none given it falls back to this
            // control's ClientID, and EnsureID makes sure that id exists.
            if (string.IsNullOrEmpty(this.ContainerId))
            {
                this.EnsureID();
                this.ContainerId = this.ClientID;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (this.Visible)
            {
                ClientScripts.RegisterScriptsForCommon(this);

                CSControlUtility.Instance().RegisterClientScriptResource(this, typeof(DelayedContentBase), "CommunityServer.Controls.Base.DelayedContentBase.js");
                // Emits window[ClientID] = new DelayedContent(clientId, containerId,
                // encodedCallbackReference, loaded, loadImmediately), with the two booleans
                // written in lowercase as JavaScript literals.
                CSControlUtility.Instance().RegisterStartupScript(
                    this,
                    typeof(DelayedContentBase),
                    ClientID,
                    string.Format("<script type=\"text/javascript\">\n// <![CDATA[\nwindow.{0} = new DelayedContent('{0}','{1}','{2}',{3},{4});\n// ]]>\n</script>",
                        ClientID,
                        ContainerId,
                        JavaScript.Encode(this._callbackManager.GetCallbackEventReference(this, "argument", "callback", null, null, true)),
                        this.ContentLoaded.ToString().ToLower(),
                        this.GetLoadImmediately().ToString().ToLower()),
                    false);
            }
        }

        protected override void EnsureChildControls()
        {
            // When a callback came in during child creation, the binding and LoadContent run here,
            // after the base has finished building the children.
            base.EnsureChildControls();

            // if a callback needs to occur, we need to do this here, because data binding hasn't happened yet and we need to recreate child controsl first.

            if (this._raiseDelayedCallbackEvent)
            {
                this._raiseDelayedCallbackEvent = false;

                this.DataBind();
                this.OnLoadContent(this.ContentArgument);
            }
        }

        protected override void CreateChildControls()
        {
            // While this flag is true, RaiseCallbackEvent defers its work instead of data-binding
            // partway through creating the hierarchy.
            this._creatingChildControls = true;

            base.CreateChildControls();

            this._creatingChildControls = false;
        }

        protected override void CreateControlHierarchy()
        {
            if (this._callbackManager == null)
                this._callbackManager = new CallbackManager(this);

            // The callback manager is created once and re-added each time the hierarchy is
            // rebuilt, because the hierarchy can be cleared and recreated.
            this.Controls.Add(this._callbackManager);

            if (this.ContentLoaded)
            {
                // The hidden field is named with UniqueID so the posted value comes back to
                // LoadPostData. For argument "abc" its value is "true:abc".
                this.Controls.Add(new LiteralControl(string.Format(@"<input type=""hidden"" name=""{0}"" value=""{1}"" />", HttpUtility.HtmlAttributeEncode(this.UniqueID), HttpUtility.HtmlAttributeEncode(this.ContentLoaded.ToString().ToLower() + ":" + this.ContentArgument))));
                base.CreateControlHierarchy();
            }
            else
                this.AddNotLoadedControls();
        }

        protected virtual void AddNotLoadedControls()
        {
            ITemplate notLoadedTemplate = this.GetNotLoadedTemplate();

            if (notLoadedTemplate != null)
            {
                // The not-loaded template is instantiated in one wrapped data item that carries
                // this control's DataSource at index 0.
                WrappedControlDataItem wci = new WrappedControlDataItem(this.DataSource, 0, 0);
                notLoadedTemplate.InstantiateIn(wci);
                this.Controls.Add(wci);
            }
        }

        protected virtual ITemplate GetNotLoadedTemplate()
        {
            return new SingleBoundItemTemplate(new SingleBoundItemTemplate.DataBinder(this.BindDefaultNotLoadedContent), new SingleBoundItemTemplate.ChildControlCreator(this.CreateDefaultNotLoadedContentControls));
        }

        protected virtual void CreateDefaultNotLoadedContentControls(Control control)
        {
        }

        protected string ContentArgument
        {
            get { return this._contentArgument; }
        }

        protected bool ContentLoaded
        {
            get { return this._contentLoaded; }
        }

        #region ICallbackEventHandler Members

        public string GetCallbackResult()
        {
            // Binding is ensured first so the rendered markup returned to the client holds the
            // loaded content.
            this.EnsureDataBound();

            StringWriter sw = new StringWriter();
            HtmlTextWriter render = new HtmlTextWriter(sw);
            RenderControl(render, false);
            render.Flush();
            return sw.ToString();
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            this._contentArgument = eventArgument;
            this._contentLoaded = true;

            // Outside child creation the content is bound and LoadContent raised at once.
            if (!this._creatingChildControls)
            {
                this.DataBind();
                this.OnLoadContent(eventArgument);
            }
            else
                this._raiseDelayedCallbackEvent = true;
        }

        #endregion

        #region IPostBackDataHandler Members

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            // State is read from the posted field only on a normal postback; during a callback,
            // the callback path sets it instead.
            if (this._callbackManager == null || !this._callbackManager.IsCallback)
            {
                string data_val = postCollection[postDataKey];
                if (data_val == null)
                    data_val = string.Empty;

                // The value is split at the first colon only, so the argument may contain colons:
                // "true:a:b" gives loaded true and argument "a:b". A value with no colon leaves
                // the current state as it is.
                string[] data = data_val.Split(new char[] { ':' }, 2);
                if (data.Length == 2)
                {
                    this._contentLoaded = data[0] == "true" ? true : false;
                    this._contentArgument = data[1] as string;
                }
                // Returning true makes ASP.NET call RaisePostDataChangedEvent, so the loaded
                // content is rebuilt only when the field said "true".
                return this._contentLoaded;
            }
            else
                return false;
        }

        public void RaisePostDataChangedEvent()
        {
            // Drops the children and their control state, rebuilds the hierarchy with
            // ContentLoaded now true, and marks the children as created so they are not built
            // again.
            this.Controls.Clear();
            this.ClearChildControlState();
            this.CreateControlHierarchy();
            this.ChildControlsCreated = true;
            this.OnLoadContent(this.ContentArgument);
        }

        #endregion

        private static readonly object EventLoadContent = new object();

        /// <summary>
        /// The event that is raised when the control's content is reloaded
        /// </summary>
        public event LoadContentEventHandler LoadContent
        {
            add { Events.AddHandler(EventLoadContent, value); }
            remove { Events.RemoveHandler(EventLoadContent, value); }
        }

        /// <summary>
        /// Raises the <see cref="LoadContent"/> event
        /// </summary>
        protected virtual void OnLoadContent(string argument)
        {
            // LoadContent handlers are kept in the control's Events list under a static key; with
            // no subscribers nothing is raised.
            LoadContentEventHandler handler = (LoadContentEventHandler)Events[EventLoadContent];
            if (handler != null)
                handler(this, argument);
        }
    }
}
