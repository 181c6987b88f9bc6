using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace CommunityServer.Controls
{
    public class ValueSelectedContent : WrappedContentBase
    {
        private Control _valueControl;
        private ITemplate _valueTemplate;
        private ValueSelectedContentContentCollection _contents;
        private string _dataSource;
        private ITemplate _lastValueTemplate;

        /// <summary>
        /// Gets/sets the template definition that is used to create the control
        /// that defines the value against which to compared.  This control must render
        /// an html value only (no markup).
        /// </summary>
        [DefaultValue(null)]
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Description("Defines the controls that, when rendered, form the value to compare against the defined content properties to determine the content to render.")]
        public virtual ITemplate ValueTemplate
        {
            get { return _valueTemplate; }
            set
            {
                _valueTemplate = value;
            }
        }

        /// <summary>
        /// Gets/sets one or more comparison properties (a list of property/value pairs) which will be
        /// compared against each other to determine which content to render.  This collection
        /// should consist of <see cref="ValueContent"/> controls, and optionally contain a single
        /// <see cref="DefaultContent"/> control which will be rendered if none of the provided
        /// content is valid for the comparison operation.
        /// 
        /// Note that generally, If these controls do not contain the same set of properties, then
        /// elements may not meet the comarison criteria and thus, not be rendered.
        /// </summary>		
        [DefaultValue(null)]
        [Description("Defines one or more sets of content to render depending on the rendered value of the Value property.")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Browsable(false)]
        public virtual ValueSelectedContentContentCollection Content
        {
            get
            {
                if (_contents == null)
                    _contents = new ValueSelectedContentContentCollection();

                return _contents;
            }
            set
            {
                _contents = value;
            }
        }

        public override object DataSource
        {
            get
            {
                if (ValueTemplate != null)
                {

                    if (_dataSource == null || ValueTemplate != _lastValueTemplate)
                    {
                        if (_valueControl == null)
                            _valueControl = new Control();
                        else
                            _valueControl.Controls.Clear();

                        Controls.Add(_valueControl);

                        ValueTemplate.InstantiateIn(_valueControl);
                        _lastValueTemplate = ValueTemplate;

                        _dataSource = string.Empty;

                        StringWriter writer = new StringWriter();
                        HtmlTextWriter htmlWriter = new HtmlTextWriter(writer);

                        _valueControl.Visible = true;
                        _valueControl.DataBind();
                        _valueControl.RenderControl(htmlWriter);
                        htmlWriter.Flush();
                        _valueControl.Visible = false;

                        _dataSource = writer.ToString().Trim();
                    }
                }

                return _dataSource;
            }
            set
            {
                if (value != null)
                    _dataSource = value.ToString();
                else
                    _dataSource = null;
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            DataBind();
        }

        protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
        {
            string value = DataSource as string;

            if (value == null)
            {
                AutomatedVisible = false;
                return;
            }

            bool valueFound = false;
            Control defaultContent = null;
            foreach (ValueSelectedContentContent item in Content)
            {
                if (item is ValueContent)
                {
                    ValueContent option = (ValueContent)item;
                    if (option.Value == value)
                    {
                        control.Controls.Add(option);
                        valueFound = true;
                        break;
                    }
                }

                else if (defaultContent == null && item is DefaultContent)
                    defaultContent = item;
            }

            if (!valueFound)
            {
                if (defaultContent != null)
                    control.Controls.Add(defaultContent);
                else
                    AutomatedVisible = false;
            }
        }
    }
    #region Helper Classes / Attributes

    public class ValueSelectedContentContentCollection : System.Collections.Generic.List<ValueSelectedContentContent>
    {
    }
    #endregion
}
