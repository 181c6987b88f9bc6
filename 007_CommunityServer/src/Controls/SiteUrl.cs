using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    /// <summary>
    /// Renders a site URL looked up by UrlName. The text comes from a resource, from Text, or from
    /// the formatted URL itself when RenderRawUrl is set. Parameters can be fixed strings or
    /// templates whose rendered output is used.
    /// </summary>
    public class SiteUrl : PreTemplatedWrappedContentBase
    {
        /// <summary>
        /// Gets or sets the link CSS class.
        /// </summary>
        /// <value>The link CSS class.</value>
        public string LinkCssClass
        {
            get { return (string)ViewState["LinkCssClass"] ?? string.Empty; }
            set { ViewState["LinkCssClass"] = value; }
        }

        /// <summary>
        /// Gets or sets the link target.
        /// </summary>
        /// <value>The link target.</value>
        public virtual string LinkTarget
        {
            get { return (string)ViewState["LinkTarget"] ?? string.Empty; }
            set { ViewState["LinkTarget"] = value; }
        }

        /// <summary>
        /// Gets or sets the link tab index.
        /// </summary>
        /// <value>The link tab index.</value>
        public virtual short LinkTabIndex
        {
            // Zero means no tab index is set on the link.
            get { return (short)(ViewState["LinkTabIndex"] ?? (short)0); }
            set { ViewState["LinkTabIndex"] = value; }
        }

        /// <summary>
        /// Gets or sets the link rel.
        /// </summary>
        /// <value>The link rel.</value>
        public virtual string LinkRel
        {
            get { return (string)ViewState["LinkRel"] ?? string.Empty; }
            set { ViewState["LinkRel"] = value; }
        }

        /// <summary>
        /// Gets or sets the link title text.
        /// </summary>
        /// <value>The link title text.</value>
        public virtual string LinkTitleText
        {
            get { return (string)ViewState["LinkTitleText"] ?? string.Empty; }
            set { ViewState["LinkTitleText"] = value; }
        }

        /// <summary>
        /// Gets or sets the link title resource name.
        /// </summary>
        /// <value>The name of the link title resource.</value>
        public virtual string LinkTitleResourceName
        {
            get { return (string)ViewState["LinkTitleResourceName"] ?? string.Empty; }
            set { ViewState["LinkTitleResourceName"] = value; }
        }

        /// <summary>
        /// Gets or sets the link title resource file.
        /// </summary>
        /// <value>The link title resource file.</value>
        public virtual string LinkTitleResourceFile
        {
            get { return (string)ViewState["LinkTitleResourceFile"] ?? string.Empty; }
            set { ViewState["LinkTitleResourceFile"] = value; }
        }

        /// <summary>
        /// Gets or sets the name of the resource file.
        /// </summary>
        /// <value>The name of the resource file.</value>
        public string ResourceFile
        {
            get { return (string)ViewState["ResourceFile"] ?? string.Empty; }
            set { ViewState["ResourceFile"] = value; }
        }

        /// <summary>
        /// Gets or sets the name of the resource.
        /// </summary>
        /// <value>The name of the resource.</value>
        public string ResourceName
        {
            get { return (string)ViewState["ResourceName"] ?? string.Empty; }
            set { ViewState["ResourceName"] = value; }
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        public string Text
        {
            get { return (string)ViewState["Text"] ?? string.Empty; }
            set { ViewState["Text"] = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to render raw url.
        /// </summary>
        /// <value><c>true</c> if render raw url; otherwise, <c>false</c>.</value>
        public bool RenderRawUrl
        {
            get { return (bool)(ViewState["RenderRawUrl"] ?? false); }
            set { ViewState["RenderRawUrl"] = value; }
        }

        /// <summary>
        /// Gets or sets the encoding.
        /// </summary>
        /// <value>The encoding.</value>
        public virtual ContentEncoding Encoding
        {
            get { return (ContentEncoding)(ViewState["Encoding"] ?? ContentEncoding.None); }
            set { ViewState["Encoding"] = value; }
        }

        /// <summary>
        /// Gets or sets the name of the URL.
        /// </summary>
        /// <value>The name of the URL.</value>
        public string UrlName
        {
            get { return (string)ViewState["UrlName"] ?? string.Empty; }
            set { ViewState["UrlName"] = value; }
        }

        /// <summary>
        /// Gets or sets the parameter1.
        /// </summary>
        /// <value>The parameter1.</value>
        public string Parameter1
        {
            get { return (string)ViewState["Parameter1"] ?? string.Empty; }
            set { ViewState["Parameter1"] = value; }
        }

        /// <summary>
        /// Gets or sets the parameter2.
        /// </summary>
        /// <value>The parameter2.</value>
        public string Parameter2
        {
            get { return (string)ViewState["Parameter2"] ?? string.Empty; }
            set { ViewState["Parameter2"] = value; }
        }

        /// <summary>
        /// Gets or sets the parameter3.
        /// </summary>
        /// <value>The parameter3.</value>
        public string Parameter3
        {
            get { return (string)ViewState["Parameter3"] ?? string.Empty; }
            set { ViewState["Parameter3"] = value; }
        }

        /// <summary>
        /// Gets or sets the parameter4.
        /// </summary>
        /// <value>The parameter4.</value>
        public string Parameter4
        {
            get { return (string)ViewState["Parameter4"] ?? string.Empty; }
            set { ViewState["Parameter4"] = value; }
        }

        /// <summary>
        /// Gets or sets the parameter5.
        /// </summary>
        /// <value>The parameter5.</value>
        public string Parameter5
        {
            get { return (string)ViewState["Parameter5"] ?? string.Empty; }
            set { ViewState["Parameter5"] = value; }
        }

        /// <summary>
        /// Gets or sets the parameter6.
        /// </summary>
        /// <value>The parameter6.</value>
        public string Parameter6
        {
            get { return (string)ViewState["Parameter6"] ?? string.Empty; }
            set { ViewState["Parameter6"] = value; }
        }

        /// <summary>
        /// Gets or sets the parameter7.
        /// </summary>
        /// <value>The parameter7.</value>
        public string Parameter7
        {
            get { return (string)ViewState["Parameter7"] ?? string.Empty; }
            set { ViewState["Parameter7"] = value; }
        }

        /// <summary>
        /// Gets or sets the parameter8.
        /// </summary>
        /// <value>The parameter8.</value>
        public string Parameter8
        {
            get { return (string)ViewState["Parameter8"] ?? string.Empty; }
            set { ViewState["Parameter8"] = value; }
        }

        /// <summary>
        /// Gets or sets the parameter9.
        /// </summary>
        /// <value>The parameter9.</value>
        public string Parameter9
        {
            get { return (string)ViewState["Parameter9"] ?? string.Empty; }
            set { ViewState["Parameter9"] = value; }
        }

        /// <summary>
        /// Gets or sets the parameter1 template.
        /// </summary>
        /// <value>The parameter1 template.</value>
        [DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
        public virtual ITemplate Parameter1Template
        {
            // Templates are keyed 1 to 9 in the hashtable. A missing key gives null.
            get { return _parameterTemplates[1] as ITemplate; }
            set { _parameterTemplates[1] = value; }
        }

        /// <summary>
        /// Gets or sets the parameter2 template.
        /// </summary>
        /// <value>The parameter2 template.</value>
        [DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
        public virtual ITemplate Parameter2Template
        {
            get { return _parameterTemplates[2] as ITemplate; }
            set { _parameterTemplates[2] = value; }
        }

        /// <summary>
        /// Gets or sets the parameter3 template.
        /// </summary>
        /// <value>The parameter3 template.</value>
        [DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
        public virtual ITemplate Parameter3Template
        {
            get { return _parameterTemplates[3] as ITemplate; }
            set { _parameterTemplates[3] = value; }
        }

        /// <summary>
        /// Gets or sets the parameter4 template.
        /// </summary>
        /// <value>The parameter4 template.</value>
        [DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
        public virtual ITemplate Parameter4Template
        {
            get { return _parameterTemplates[4] as ITemplate; }
            set { _parameterTemplates[4] = value; }
        }

        /// <summary>
        /// Gets or sets the parameter5 template.
        /// </summary>
        /// <value>The parameter5 template.</value>
        [DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
        public virtual ITemplate Parameter5Template
        {
            get { return _parameterTemplates[5] as ITemplate; }
            set { _parameterTemplates[5] = value; }
        }

        /// <summary>
        /// Gets or sets the parameter6 template.
        /// </summary>
        /// <value>The parameter6 template.</value>
        [DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
        public virtual ITemplate Parameter6Template
        {
            get { return _parameterTemplates[6] as ITemplate; }
            set { _parameterTemplates[6] = value; }
        }

        /// <summary>
        /// Gets or sets the parameter7 template.
        /// </summary>
        /// <value>The parameter7 template.</value>
        [DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
        public virtual ITemplate Parameter7Template
        {
            get { return _parameterTemplates[7] as ITemplate; }
            set { _parameterTemplates[7] = value; }
        }

        /// <summary>
        /// Gets or sets the parameter8 template.
        /// </summary>
        /// <value>The parameter8 template.</value>
        [DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
        public virtual ITemplate Parameter8Template
        {
            get { return _parameterTemplates[8] as ITemplate; }
            set { _parameterTemplates[8] = value; }
        }

        /// <summary>
        /// Gets or sets the parameter9 template.
        /// </summary>
        /// <value>The parameter9 template.</value>
        [DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
        public virtual ITemplate Parameter9Template
        {
            get { return _parameterTemplates[9] as ITemplate; }
            set { _parameterTemplates[9] = value; }
        }

        /// <summary>
        /// Gets or sets the URL query string modification.
        /// </summary>
        /// <value>The URL query string modification.</value>
        public string UrlQueryStringModification
        {
            get { return (string)ViewState["UrlQueryStringModification"] ?? string.Empty; }
            set { ViewState["UrlQueryStringModification"] = value; }
        }

        /// <summary>
        /// Gets or sets the URL target location modification.
        /// </summary>
        /// <value>The URL target location modification.</value>
        public string UrlTargetLocationModification
        {
            get { return (string)ViewState["UrlTargetLocationModification"] ?? string.Empty; }
            set { ViewState["UrlTargetLocationModification"] = value; }
        }

        /// <summary>
        /// Gets or sets the url query string modification template.
        /// </summary>
        /// <value>The url query string modification template.</value>
        [DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
        public virtual ITemplate UrlQueryStringModificationTemplate
        {
            get { return _queryStringModificationTemplate; }
            set { _queryStringModificationTemplate = value; }
        }

        /// <summary>
        /// Gets or sets the url target location modification template.
        /// </summary>
        /// <value>The url target location modification template.</value>
        [DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
        public virtual ITemplate UrlTargetLocationModificationTemplate
        {
            get { return _targetLocationModificationTemplate; }
            set { _targetLocationModificationTemplate = value; }
        }

        /// <summary>
        /// Binds default content to the specified control.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="dataItemContainer">The data item container.</param>
        protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
        {
            // Precedence runs from resource name, to Text, to raw URL. With none of these set, the
            // output is an empty string.
            string result = "";

            //use actual resource name
            if (!string.IsNullOrEmpty(ResourceName))
                result = ResourceManager.GetString(ResourceName, ResourceFile);
            //actual text
            else if (!string.IsNullOrEmpty(Text))
                result = Text;
            //raw url
            else if (RenderRawUrl)
            {
                //turn these back on if they were turned off
                foreach (Control value in _parameterTemplateWrappers.Values)
                    value.Visible = true;

                if (!string.IsNullOrEmpty(UrlName))
                    result = CSControlUtility.Instance().ApplyUrlModification(
                        SiteUrls.Instance().UrlData.FormatUrl(
                            UrlName,
                            GetParameterTemplateValue(1) ?? Parameter1,
                            GetParameterTemplateValue(2) ?? Parameter2,
                            GetParameterTemplateValue(3) ?? Parameter3,
                            GetParameterTemplateValue(4) ?? Parameter4,
                            GetParameterTemplateValue(5) ?? Parameter5,
                            GetParameterTemplateValue(6) ?? Parameter6,
                            GetParameterTemplateValue(7) ?? Parameter7,
                            GetParameterTemplateValue(8) ?? Parameter8,
                            GetParameterTemplateValue(9) ?? Parameter9
                        ),
                        GetQueryStringModification(),
                        GetTargetModification()
                    );

                //hide them again.  not pretty but it works.
                foreach (Control control2 in _parameterTemplateWrappers.Values)
                    control2.Visible = false;
            }

            // Every result, including the raw URL, passes through the configured Encoding before
            // being output.
            result = CSControlUtility.Instance().Encode(result, Encoding);
            control.Controls.Add(new LiteralControl(result));
        }

        /// <summary>
        /// Gets the content template wrapper.
        /// </summary>
        /// <value>The content template wrapper.</value>
        protected override System.Web.UI.Control GetContentTemplateWrapper()
        {
            // Reset on every call so a stale link from an earlier tree is not bound in DataBind.
            _link = null;

            // A hyperlink wrapper is only used when there is a URL to link and it is not being
            // shown as raw text. Otherwise null is returned.
            if (!string.IsNullOrEmpty(UrlName) && !RenderRawUrl)
            {
                //override the behavior of the base class.  we're going to return a wrapper that will be the a href of the link
                _link = new HyperLink();
                if(!string.IsNullOrEmpty(LinkCssClass))
                    _link.CssClass = LinkCssClass;
                if(!string.IsNullOrEmpty(LinkTarget))
                    _link.Target = LinkTarget;
                if(!string.IsNullOrEmpty(LinkRel))
                    _link.Attributes["rel"] = LinkRel;
                // Zero is treated as unset and leaves the link's tab index alone.
                if(LinkTabIndex != 0)
                    _link.TabIndex = LinkTabIndex;

                // A resource title wins over LinkTitleText.
                if(!string.IsNullOrEmpty(LinkTitleResourceName))
                    _link.ToolTip = ResourceManager.GetString(LinkTitleResourceName, LinkTitleResourceFile);
                else if(!string.IsNullOrEmpty(LinkTitleText))
                    _link.ToolTip = LinkTitleText;
            }

            return _link;
        }

        /// <summary>
        /// Called by the ASP.NET page framework to notify server controls that use composition-based implementation to create any child controls they contain in preparation for posting back or rendering.
        /// </summary>
        protected override void CreateChildControls()
        {
            // Base children are created first. The parameter and modification wrappers are then
            // appended after them.
            base.CreateChildControls();

            //parameters
            for(int index = 1; index <= 9; index++)
            {
                ITemplate parameterTemplate = _parameterTemplates[index] as ITemplate;
                if(parameterTemplate != null)
                {
                    Control parameterTemplateWrapper = _parameterTemplateWrappers[index] as Control;
                    // Existing wrappers are reused and cleared, so a repeated CreateChildControls
                    // does not duplicate template content.
                    if(parameterTemplateWrapper == null)
                    {
                        parameterTemplateWrapper = new Control();
                        _parameterTemplateWrappers[index] = parameterTemplateWrapper;
                    }
                    else
                        parameterTemplateWrapper.Controls.Clear();

                    // The wrapper must be in the control tree before InstantiateIn so the
                    // template's controls take part in data binding.
                    Controls.Add(parameterTemplateWrapper);
                    parameterTemplate.InstantiateIn(parameterTemplateWrapper);
                }
            }

            //url string modification
            if(UrlQueryStringModificationTemplate != null)
            {
                if(_queryStringModificationWrapper == null)
                    _queryStringModificationWrapper = new Control();
                else
                    _queryStringModificationWrapper.Controls.Clear();

                Controls.Add(_queryStringModificationWrapper);
                UrlQueryStringModificationTemplate.InstantiateIn(_queryStringModificationWrapper);
            }

            //url target  modification
            if(UrlTargetLocationModificationTemplate != null)
            {
                if(_targetModificationWrapper == null)
                    _targetModificationWrapper = new Control();
                else
                    _targetModificationWrapper.Controls.Clear();

                Controls.Add(_targetModificationWrapper);
                UrlTargetLocationModificationTemplate.InstantiateIn(_targetModificationWrapper);
            }
        }

        /// <summary>
        /// Binds a data source to the invoked server control and all its child controls.
        /// </summary>
        public override void DataBind()
        {
            // Base binding runs before NavigateUrl is built, because the wrappers must be visible
            // while their templates are rendered.
            base.DataBind();

            //turn these back on if they were turned off
            foreach (Control value in _parameterTemplateWrappers.Values)
                value.Visible = true;

            // Only happens when GetContentTemplateWrapper created a link, which means UrlName is
            // set and RenderRawUrl is off.
            if (_link != null && !string.IsNullOrEmpty(UrlName))
                _link.NavigateUrl = CSControlUtility.Instance().ApplyUrlModification(
                    SiteUrls.Instance().UrlData.FormatUrl(
                        UrlName,
                        GetParameterTemplateValue(1) ?? Parameter1,
                        GetParameterTemplateValue(2) ?? Parameter2,
                        GetParameterTemplateValue(3) ?? Parameter3,
                        GetParameterTemplateValue(4) ?? Parameter4,
                        GetParameterTemplateValue(5) ?? Parameter5,
                        GetParameterTemplateValue(6) ?? Parameter6,
                        GetParameterTemplateValue(7) ?? Parameter7,
                        GetParameterTemplateValue(8) ?? Parameter8,
                        GetParameterTemplateValue(9) ?? Parameter9
                    ),
                    GetQueryStringModification(),
                    GetTargetModification()
                );

            //hide them again.  not pretty but it works.
            foreach (Control value in _parameterTemplateWrappers.Values)
                value.Visible = false;
        }

        /// <summary>
        /// Gets the query string modification.
        /// </summary>
        /// <returns></returns>
        protected virtual string GetQueryStringModification()
        {
            // A template, when present, takes precedence over the UrlQueryStringModification
            // string.
            if (_queryStringModificationWrapper != null)
            {
                // The wrapper is shown only while it renders, then hidden again so it never
                // appears in the page output.
                _queryStringModificationWrapper.Visible = true;

                using (StringWriter writer = new StringWriter())
                {
                    HtmlTextWriter htmlWriter = new HtmlTextWriter(writer);

                    _queryStringModificationWrapper.DataBind();
                    _queryStringModificationWrapper.RenderControl(htmlWriter);
                    htmlWriter.Flush();

                    _queryStringModificationWrapper.Visible = false;

                    // Trimmed so template whitespace does not end up in the URL.
                    return writer.ToString().Trim();
                }
            }
            else
                return UrlQueryStringModification;
        }

        /// <summary>
        /// Gets the target location modification.
        /// </summary>
        /// <returns></returns>
        protected virtual string GetTargetModification()
        {
            if (_targetModificationWrapper != null)
            {
                _targetModificationWrapper.Visible = true;

                using (StringWriter writer = new StringWriter())
                {
                    HtmlTextWriter htmlWriter = new HtmlTextWriter(writer);

                    _targetModificationWrapper.DataBind();
                    _targetModificationWrapper.RenderControl(htmlWriter);
                    htmlWriter.Flush();

                    _targetModificationWrapper.Visible = false;

                    return writer.ToString().Trim();
                }
            }
            else
                return UrlTargetLocationModification;
        }

        /// <summary>
        /// Gets the parameter template value.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        protected virtual string GetParameterTemplateValue(int index)
        {
            // Returns null when no template exists for the index, which lets callers fall back to
            // the ParameterN property. The wrapper must be visible, or the rendered value is
            // empty.
            Control parameterTemplateWrapper = _parameterTemplateWrappers[index] as Control;
            if (parameterTemplateWrapper != null)
            {
                using (StringWriter writer = new StringWriter())
                {
                    HtmlTextWriter htmlWriter = new HtmlTextWriter(writer);

                    parameterTemplateWrapper.DataBind();
                    parameterTemplateWrapper.RenderControl(htmlWriter);
                    htmlWriter.Flush();

                    return writer.ToString().Trim();
                }
            }

            return null;
        }

        private HyperLink _link;
        private Control _queryStringModificationWrapper;
        private Control _targetModificationWrapper;
        private ITemplate _queryStringModificationTemplate;
        private ITemplate _targetLocationModificationTemplate;
        /// <summary>
        /// Keyed by parameter index 1 to 9.
        /// </summary>
        private Hashtable _parameterTemplateWrappers = new Hashtable();
        private Hashtable _parameterTemplates = new Hashtable();
    }
}
