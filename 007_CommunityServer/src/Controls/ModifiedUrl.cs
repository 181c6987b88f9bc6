/*
 * Produces a link to the current request URL after applying a query-string modification and a
 * target-location modification. When RenderRawUrl is set, it instead writes the modified URL out
 * as text. Each modification comes from a string property or from an optional template.
 * CreateChildControls instantiates each template into a wrapper control, and the Get…Modification
 * methods data-bind and render that wrapper into a trimmed string on demand.
 * GetContentTemplateWrapper builds the HyperLink, and DataBind sets its NavigateUrl once the base
 * binding has run.
 */
using System;
using System.Text;
using System.Web;
using System.ComponentModel;
using System.IO;
using System.CodeDom;


using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using CommunityServer.Components;

namespace CommunityServer.Controls {
	public class ModifiedUrl : PreTemplatedWrappedContentBase {

        
        /// <summary>
        /// Holds the controls of QueryStringModificationTemplate. It stays null without a template,
        /// and then the QueryStringModification string is used.
        /// </summary>
        private Control _queryStringModificationWrapper;
        private Control _targetModificationWrapper;
        /// <summary>
        /// Rebuilt on each GetContentTemplateWrapper call and null in raw-URL mode. DataBind checks
        /// it to decide whether a NavigateUrl is needed.
        /// </summary>
        private HyperLink _link;

		public bool RenderRawUrl
		{
            // Unset means false. When true, no HyperLink is built, and if neither ResourceName nor
            // Text is set, the modified URL becomes the content.
            get { return (bool)(ViewState["RenderRawUrl"] ?? false); }
            set { ViewState["RenderRawUrl"] = value; }
		}

        public virtual ContentEncoding Encoding
        {
            // Applied by BindDefaultContent to whichever content it picks, the raw URL included.
            // It defaults to ContentEncoding.None.
            get { return (ContentEncoding)(ViewState["Encoding"] ?? ContentEncoding.None); }
            set { ViewState["Encoding"] = value; }
        }

        public string LinkCssClass
        {
            get { return (string)ViewState["LinkCssClass"] ?? string.Empty; }
            set { ViewState["LinkCssClass"] = value; }
        }

        public virtual string LinkTarget
        {
            get { return (string)ViewState["LinkTarget"] ?? string.Empty; }
            set { ViewState["LinkTarget"] = value; }
        }

        public virtual short LinkTabIndex
        {
            // Zero means unset, and GetContentTemplateWrapper leaves the link's TabIndex untouched
            // for 0.
            get { return (short)(ViewState["LinkTabIndex"] ?? (short)0); }
            set { ViewState["LinkTabIndex"] = value; }
        }

        public virtual string LinkRel
        {
            get { return (string)ViewState["LinkRel"] ?? string.Empty; }
            set { ViewState["LinkRel"] = value; }
        }

        public virtual string LinkTitleText
        {
            get { return (string)ViewState["LinkTitleText"] ?? string.Empty; }
            set { ViewState["LinkTitleText"] = value; }
        }

        /// <summary>
        /// When non-empty, the tooltip is looked up from resources and LinkTitleText is ignored.
        /// </summary>
        public virtual string LinkTitleResourceName
        {
            get { return (string)ViewState["LinkTitleResourceName"] ?? string.Empty; }
            set { ViewState["LinkTitleResourceName"] = value; }
        }

        public virtual string LinkTitleResourceFile
        {
            get { return (string)ViewState["LinkTitleResourceFile"] ?? string.Empty; }
            set { ViewState["LinkTitleResourceFile"] = value; }
        }

        public string ResourceFile
        {
            get { return (string)ViewState["ResourceFile"] ?? string.Empty; }
            set { ViewState["ResourceFile"] = value; }
        }

        public string ResourceName
        {
            get { return (string)ViewState["ResourceName"] ?? string.Empty; }
            set { ViewState["ResourceName"] = value; }
        }

        public string Text
        {
            get { return (string)ViewState["Text"] ?? string.Empty; }
            set { ViewState["Text"] = value; }
        }

        /// <summary>
        /// Literal modification passed to ApplyUrlModification. It is used only while no
        /// QueryStringModificationTemplate wrapper exists.
        /// </summary>
        public string QueryStringModification
        {
            get { return (string)ViewState["QueryStringModification"] ?? string.Empty; }
            set { ViewState["QueryStringModification"] = value; }
        }

        public string TargetLocationModification
        {
            get { return (string)ViewState["TargetLocationModification"] ?? string.Empty; }
            set { ViewState["TargetLocationModification"] = value; }
        }
                
        /// <summary>
        /// Template alternative to QueryStringModification that allows data-bound markup. Its
        /// rendered, trimmed output becomes the modification string.
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty), DefaultValue((string)null), Browsable(false)]
        public virtual ITemplate QueryStringModificationTemplate
        {
            get { return _queryStringModificationTemplate; }
            set { _queryStringModificationTemplate = value; }
        }

        private ITemplate _queryStringModificationTemplate;

        [PersistenceMode(PersistenceMode.InnerProperty), DefaultValue((string)null), Browsable(false)]
        public virtual ITemplate TargetLocationModificationTemplate
        {
            get { return _targetLocationModificationTemplate; }
            set { _targetLocationModificationTemplate = value; }
        }

        private ITemplate _targetLocationModificationTemplate;

        /// <summary>
        /// Picks content by precedence: the ResourceName lookup first, then Text, then (in raw mode
        /// only) the modified current URL. Otherwise the content stays empty. Example: with Text
        /// "Next" and RenderRawUrl true, "Next" is rendered and no URL is computed here.
        /// </summary>
        protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
        {
            string content = string.Empty;

            if (!string.IsNullOrEmpty(ResourceName))
            {
                content = CommunityServer.Components.ResourceManager.GetString(ResourceName, ResourceFile);
            }
            else if (!string.IsNullOrEmpty(Text))
            {
                content = Text;
            }
            // output the current page or really ANY page with our url modifications
            else if (RenderRawUrl)
            {
                content = CSControlUtility.Instance().ApplyUrlModification(CSControlUtility.Instance().GetCurrentCSContext(Page).CurrentUri.AbsoluteUri,
                    GetQueryStringModification(),
                    GetTargetModification());
            }

            // Encoding runs on every branch, the empty-string case included.
            content = CSControlUtility.Instance().Encode(content, Encoding);

            control.Controls.Add(new LiteralControl(content));
        }

        protected override Control GetContentTemplateWrapper()
        {
            // Reset first so a link from an earlier call is not kept once RenderRawUrl is switched
            // on.
            _link = null;
            if (!RenderRawUrl)
            {
                _link = new HyperLink();
                if (!string.IsNullOrEmpty(LinkCssClass))
                    _link.CssClass = LinkCssClass;
                if (!string.IsNullOrEmpty(LinkTarget))
                    _link.Target = LinkTarget;
                if (!string.IsNullOrEmpty(LinkRel))
                    _link.Attributes["rel"] = LinkRel;
                if (LinkTabIndex != 0)
                    _link.TabIndex = LinkTabIndex;
                // With neither a title resource nor LinkTitleText, no tooltip is assigned.
                if (!string.IsNullOrEmpty(LinkTitleResourceName))
                    _link.ToolTip = CommunityServer.Components.ResourceManager.GetString(LinkTitleResourceName, LinkTitleResourceFile);
                else if (!string.IsNullOrEmpty(LinkTitleText))
                    _link.ToolTip = LinkTitleText;
            }

            return _link;
        }

        /// <summary>
        /// The URL is computed after base.DataBind. If no link exists, as in raw mode, nothing is
        /// set.
        /// </summary>
        public override void DataBind()
        {
            base.DataBind();
            if (_link != null)
            {
                CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
                _link.NavigateUrl = CSControlUtility.Instance()
                    .ApplyUrlModification(context.CurrentUri.AbsoluteUri,
                     GetQueryStringModification(),
                     GetTargetModification());
            }
        }

        /// <summary>
        /// The wrapper is made visible just long enough to data-bind and render into a string. It
        /// is then hidden so its markup is not written into the page as well. Trimming keeps
        /// template indentation out of the URL.
        /// </summary>
        protected virtual string GetQueryStringModification()
        {
            if (_queryStringModificationWrapper != null)
            {
                _queryStringModificationWrapper.Visible = true;
                StringWriter writer = new StringWriter();
                HtmlTextWriter htmlTextWriter = new HtmlTextWriter(writer);
                _queryStringModificationWrapper.DataBind();
                _queryStringModificationWrapper.RenderControl(htmlTextWriter);
                htmlTextWriter.Flush();
                _queryStringModificationWrapper.Visible = false;
                return writer.ToString().Trim();
            }

            return QueryStringModification;
        }

        /// <summary>
        /// Same steps as GetQueryStringModification, for the target-location template, falling back
        /// to TargetLocationModification.
        /// </summary>
        protected virtual string GetTargetModification()
        {
            if (_targetModificationWrapper != null)
            {
                _targetModificationWrapper.Visible = true;
                StringWriter writer = new StringWriter();
                HtmlTextWriter htmlTextWriter = new HtmlTextWriter(writer);
                _targetModificationWrapper.DataBind();
                _targetModificationWrapper.RenderControl(htmlTextWriter);
                htmlTextWriter.Flush();
                _targetModificationWrapper.Visible = false;
                return writer.ToString().Trim();
            }

            return TargetLocationModification;
        }

        /// <summary>
        /// Each wrapper is reused across calls with its old children cleared, so repeated child
        /// creation does not duplicate template controls. The wrapper joins Controls before
        /// InstantiateIn, so the template's controls enter the tree with it.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            if (QueryStringModificationTemplate != null)
            {
                if (_queryStringModificationWrapper == null)
                {
                    _queryStringModificationWrapper = new Control();
                }
                else
                {
                    _queryStringModificationWrapper.Controls.Clear();
                }

                Controls.Add(_queryStringModificationWrapper);
                QueryStringModificationTemplate.InstantiateIn(_queryStringModificationWrapper);
            }

            if (this.TargetLocationModificationTemplate != null)
            {
                if (_targetModificationWrapper == null)
                {
                    _targetModificationWrapper = new Control();
                }
                else
                {
                    _targetModificationWrapper.Controls.Clear();
                }

                Controls.Add(_targetModificationWrapper);
                TargetLocationModificationTemplate.InstantiateIn(_targetModificationWrapper);
            }
        }
	}
}
