using System;
using System.Web.UI;

namespace Valbeto.Glow
{
    /// <summary>
    /// Lets a control that implements Valbeto.Glow.ICallbackEventHandler take ASP.NET client
    /// callbacks: add the manager to the control's children; the callback script it makes targets
    /// the manager, which hands the argument to the control and returns the control's result.
    /// </summary>
    public class CallbackManager : Control, System.Web.UI.ICallbackEventHandler
    {
        private readonly ICallbackEventHandler owner;
        private readonly bool useAsync;

        public CallbackManager(Control owner) : this(owner, true) { }

        /// <summary>useAsync: whether callbacks made by the short GetCallbackEventReference run asynchronously.</summary>
        public CallbackManager(Control owner, bool useAsync)
        {
            this.owner = owner as ICallbackEventHandler;
            if (this.owner == null)
                throw new ArgumentException("The control of a CallbackManager has to implement Valbeto.Glow.ICallbackEventHandler.", "owner");
            this.useAsync = useAsync;
            ID = "CallbackManager";
        }

        /// <summary>Whether the current request is a callback to this manager.</summary>
        public bool IsCallback
        {
            get
            {
                return Page != null && Page.IsCallback && Page.Request.Params["__CALLBACKID"] == UniqueID;
            }
        }

        public string GetCallbackEventReference(Control control, string argument, string clientCallback, string context)
        {
            return GetCallbackEventReference(control, argument, clientCallback, context, null, useAsync);
        }

        /// <summary>
        /// The script that calls back to the server with the value of the script expression
        /// argument and passes the result to clientCallback.
        /// </summary>
        public string GetCallbackEventReference(Control control, string argument, string clientCallback, string context, string clientErrorCallback, bool useAsync)
        {
            Page page = (control != null ? control.Page : null) ?? Page;
            return page.ClientScript.GetCallbackEventReference(this, argument, clientCallback, string.IsNullOrEmpty(context) ? "null" : context, string.IsNullOrEmpty(clientErrorCallback) ? null : clientErrorCallback, useAsync);
        }

        void System.Web.UI.ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
        {
            owner.RaiseCallbackEvent(eventArgument);
        }

        string System.Web.UI.ICallbackEventHandler.GetCallbackResult()
        {
            return owner.GetCallbackResult();
        }

        protected override void Render(HtmlTextWriter writer)
        {
        }
    }
}
