using CommunityServer.Components;
using Valbeto.DynamicConfiguration.Components;
using CommunityServer.Controls;
using System;
using System.ComponentModel;
using System.Web.UI;

namespace CommunityServer.Controls
{
    /// <summary>
    /// A template control that conditionally displays templated content
    /// </summary>
    public class ConditionalContent:WrappedContentBase
    {
        private Control _trueContentContainer;
        private Control _falseContentContainer;
        private Conditions _contentConditions;
        private ITemplate _trueContentTemplate;
        private ITemplate _falseContentTemplate;

        /// <summary>
        /// Gets or sets the condition controls for the conditional content.
        /// </summary>
        /// <value>The condition controls.</value>
        [
            DefaultValue(null),
            Description("Defines required conditions that must be met to render the TrueContentTemplate"),
            PersistenceMode(PersistenceMode.InnerProperty),
            System.ComponentModel.Browsable(false)
        ]
        public virtual Conditions ContentConditions
        {
            get { return _contentConditions; }
            set
            {
                if (_contentConditions != null)
                    Controls.Remove(_contentConditions);
                _contentConditions = value;
                Controls.Add(_contentConditions);
            }
        }

        /// <summary>
        /// Gets or sets the content template rendered if the <see cref="ContentConditions"/> evaluates to <see langword="true"/>
        /// </summary>
        [
            DefaultValue(null),
            Description("Defines the ITemplate to be rendered if the ContentConditions evaluates to true"),
            PersistenceMode(PersistenceMode.InnerProperty),
            System.ComponentModel.Browsable(false)
        ]
        public virtual ITemplate TrueContentTemplate
        {
            get { return _trueContentTemplate; }
            set { _trueContentTemplate = value; }
        }
        /// <summary>
        /// Gets or sets the content template rendered if the <see cref="ContentConditions"/> evaluates to <see langword="false"/>
        /// </summary>
        [
            PersistenceMode(PersistenceMode.InnerProperty),
            DefaultValue(null),
            System.ComponentModel.Browsable(false),
            Description("Defines the ITemplate to be rendered if the ContentConditions evaluates to false")
        ]
        public virtual ITemplate FalseContentTemplate
        {
            get { return _falseContentTemplate; }
            set { _falseContentTemplate = value; }
        }

        /// <summary>
        /// Raises the <see cref="Control.Init"/> event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            // Child controls are built once and not rebuilt on DataBind, so the containers kept in
            // _trueContentContainer and _falseContentContainer stay the ones whose Visible is
            // switched later.
            RecreateChildControlsOnDataBind = ConfigurationTriState.Never;
            base.OnInit(e);
        }

        /// <summary>
        /// Adds the property controls.
        /// </summary>
        protected override void AddPropertyControls()
        {
            // The conditions must sit in the control tree to evaluate against it, so they are
            // added as a child here as well as in the setter.
            if (ContentConditions != null)
                Controls.Add(ContentConditions);

            base.AddPropertyControls();
        }

        /// <summary>
        /// Adds the content controls.
        /// </summary>
        protected override void AddContentControls()
        {

            Control wrapperControl = GetContentTemplateWrapper();
            if (wrapperControl != null)
            {
                // The wrapper is added only when at least one template exists, so a control with
                // no templates emits no wrapper markup.
                if (TrueContentTemplate != null || FalseContentTemplate != null)
                    Controls.Add(wrapperControl);
            }

            if (TrueContentTemplate != null)
            {
                // Both branches get a container built from the same DataSource and the same
                // arguments, so each template sees the same data item.
                WrappedControlDataItem wc = new WrappedControlDataItem(DataSource,0,0);

                TrueContentTemplate.InstantiateIn(wc);
                if (wrapperControl == null)
                    Controls.Add(wc);
                else
                {
                    wrapperControl.Controls.Add(wc);
                    Controls.Add(wrapperControl);
                }

                // Kept so the condition handlers can show or hide this branch; it stays null when
                // no true template is set, and every handler checks for that.
                _trueContentContainer = wc;
            }
            if (FalseContentTemplate != null)
            {
                WrappedControlDataItem wc = new WrappedControlDataItem(DataSource,0,0);

                FalseContentTemplate.InstantiateIn(wc);
                if (wrapperControl == null)
                    Controls.Add(wc);
                else
                {
                    wrapperControl.Controls.Add(wc);
                    Controls.Add(wrapperControl);
                }

                _falseContentContainer = wc;
            }
        }
        /// <summary>
        /// If configured to process the conditions OnLoad, the conditions are processed
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (ContentConditions != null && ContentConditions.ProcessDuring == ConditionProcessEvent.Load)
            {
                // Load can run before child controls exist; this creates the containers before
                // their visibility is set.
                EnsureChildControls();
                // Exactly one branch ends up visible; a branch with no template just shows
                // nothing.
                if (!ContentConditions.Result)
                {
                    if(_falseContentContainer != null)
                        _falseContentContainer.Visible = true;
                    if(_trueContentContainer != null)
                        _trueContentContainer.Visible = false;
                }
                else
                {
                    if(_falseContentContainer != null)
                        _falseContentContainer.Visible = false;
                    if(_trueContentContainer != null)
                        _trueContentContainer.Visible = true;
                }
            }
        }

        /// <summary>
        /// Binds the data for the control
        /// </summary>
        public override void DataBind()
        {
            base.DataBind();
            // Result is read only after the base binding has run, so conditions that depend on
            // bound data see it.
            if (ContentConditions != null && ContentConditions.ProcessDuring == ConditionProcessEvent.DataBind)
            {
                if (!ContentConditions.Result)
                {
                    if (_falseContentContainer != null)
                        _falseContentContainer.Visible = true;
                    if (_trueContentContainer != null)
                        _trueContentContainer.Visible = false;
                }
                else
                {
                    if (_falseContentContainer != null)
                        _falseContentContainer.Visible = false;
                    if (_trueContentContainer != null)
                        _trueContentContainer.Visible = true;
                }
            }
        }

        /// <summary>
        /// If configured to process the conditions OnPreRender, the conditions are processed
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            // OnPreRender must be handled rather than letting the ConfigurationBase handle it
            // because in a dynamic fragment CommunityFragmentWrapper will override OnInit and
            // the ensurechildcontrols could populate in the wrong location (fragments are added
            // to a PlaceHolder in their location, which is not in the control hierarchy when 
            // the wrapper is initialized.
            if (ContentConditions == null)
            {
                // With no conditions the true content always shows and the false content stays
                // hidden.
                if (_falseContentContainer != null)
                    _falseContentContainer.Visible = false;
                if (_trueContentContainer != null)
                    _trueContentContainer.Visible = true;
            }
            else if (ContentConditions.ProcessDuring == ConditionProcessEvent.PreRender)
            {
                if (!ContentConditions.Result)
                {
                    if (_falseContentContainer != null)
                        _falseContentContainer.Visible = true;
                    if (_trueContentContainer != null)
                        _trueContentContainer.Visible = false;
                }
                else
                {
                    if (_falseContentContainer != null)
                        _falseContentContainer.Visible = false;
                    if (_trueContentContainer != null)
                        _trueContentContainer.Visible = true;
                }

            }
            // Visibility is set before the base PreRender runs.
            base.OnPreRender(e);
        }

        /// <summary>
        /// Do not do any data binding for this control.  If this needs to be changed in the future, could
        /// use <see cref="WrappedControlDataItem"/> for thec containers for true/false content and bind them.
        /// </summary>
        /// <param name="control"></param>
        /// <param name="dataItemContainer"></param>
        protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
        {
        }

    }
}
