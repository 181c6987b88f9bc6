/*
 * Redirects the browser to a modified version of the current URL, built from two pieces of text: a
 * query-string modification and a target-location modification. Execute stores its parameter so
 * that template bindings can reach it through DataItems, and builds and data-binds the template
 * wrappers. Each wrapper is then rendered to a string, or the matching ViewState property is used
 * when there is no template. Both strings are applied to the current absolute URI, and the result
 * goes to LeaveSecureConnection.
 */
using System;
using System.Web.UI;
using CommunityServer.Components;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.ComponentModel;
namespace CommunityServer.Controls
{
	/// <summary>
	/// ParseChildren(true) parses nested markup as properties, which is how the two template
	/// elements reach the template properties below.
	/// </summary>
	[ParseChildren(true)]
    public class GoToModifiedUrlAction : ActionBase, IDataItemsContainer
    {
        /// <summary>
        /// These stay null when the matching template is not set, and that is what makes the Get
        /// methods fall back to the string properties.
        /// </summary>
        private Control _queryStringModificationWrapper = null;
        private Control _targetModificationWrapper = null;
        /// <summary>
        /// Holds the parameter of the latest Execute call, exposed to template bindings as the only
        /// entry of DataItems.
        /// </summary>
        private object _parameter = null;
        private ITemplate _queryStringModificationTemplate = null;
        private ITemplate _targetLocationModificationTemplate = null;

        public override void Execute(Control sender, object parameter)
        {
            // The parameter is stored before DataBind so template expressions see it, and
            // EnsureChildControls runs first so the wrappers exist when DataBind walks the child
            // tree.
            _parameter = parameter;
            EnsureChildControls();
            DataBind();

            CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
            CSControlUtility.Instance().LeaveSecureConnection(CSControlUtility.Instance().ApplyUrlModification
                (csContext.CurrentUri.AbsoluteUri, GetQueryStringModification(), GetTargetModification()), Context);
        }

        protected virtual string GetQueryStringModification()
        {
            if (_queryStringModificationWrapper != null)
            {
                // The wrapper is visible only while its markup is captured, then hidden again so a
                // later render of this control skips it. The result is trimmed so whitespace from
                // template formatting stays out of the URL.
                _queryStringModificationWrapper.Visible = true;
                System.IO.StringWriter s = new System.IO.StringWriter();
                HtmlTextWriter w = new HtmlTextWriter(s);
                _queryStringModificationWrapper.DataBind();
                _queryStringModificationWrapper.RenderControl(w);
                w.Flush();
                _queryStringModificationWrapper.Visible = false;
                return s.ToString().Trim();
            }

            // legacy support
            return QueryStringModification;
        }

        /// <summary>
        /// Uses the same render-to-string steps as GetQueryStringModification, applied to the
        /// target-location template.
        /// </summary>
        protected virtual string GetTargetModification()
        {
            if (_targetModificationWrapper != null)
            {
                _targetModificationWrapper.Visible = true;
                System.IO.StringWriter s = new System.IO.StringWriter();
                HtmlTextWriter w = new HtmlTextWriter(s);
                _targetModificationWrapper.DataBind();
                _targetModificationWrapper.RenderControl(w);
                w.Flush();
                _targetModificationWrapper.Visible = false;
                return s.ToString().Trim();
            }

            // legacy support
            return TargetLocationModification;
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();    
 
            if (QueryStringModificationTemplate != null)
            {
                // On a repeated call the wrapper is cleared and reused so the template's controls
                // are not duplicated. It is added to Controls before InstantiateIn so the
                // instantiated controls sit under this action.
                if (_queryStringModificationWrapper == null)
                {
                    _queryStringModificationWrapper = new Control();
                }
                else
                {
                    _queryStringModificationWrapper.Controls.Clear();
                }
                this.Controls.Add(_queryStringModificationWrapper);
                QueryStringModificationTemplate.InstantiateIn(_queryStringModificationWrapper);
            }

            if (TargetLocationModificationTemplate != null)
            {
                if (_targetModificationWrapper == null)
                {
                    _targetModificationWrapper = new Control();
                }
                else
                {
                    _targetModificationWrapper.Controls.Clear();
                }
                this.Controls.Add(_targetModificationWrapper);
                TargetLocationModificationTemplate.InstantiateIn(_targetModificationWrapper);
            }
        }

        public string QueryStringModification
        {
            get { return (ViewState["QueryStringModification"] as string) ?? string.Empty; }
            set { ViewState["QueryStringModification"] = value; }
        }

        public string TargetLocationModification
        {
            get { return (ViewState["TargetLocationModification"] as string) ?? string.Empty; }
            set { ViewState["TargetLocationModification"] = value; }
        }

		[DefaultValue(null), Browsable(false), PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ITemplate QueryStringModificationTemplate
        { 
            get { return _queryStringModificationTemplate; }
            set { _queryStringModificationTemplate = value; }
        }

        [DefaultValue(null), Browsable(false), PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ITemplate TargetLocationModificationTemplate
        { 
            get { return _targetLocationModificationTemplate; }
            set { _targetLocationModificationTemplate = value; }
        }

        /// <summary>
        /// Always a one-element array whose element is null until Execute has run.
        /// </summary>
        public virtual object[] DataItems 
        {
            get
            {
                object[] dataItems = new object[1];
                dataItems[0] = _parameter;
                return dataItems;
            }
        }
    }
}
