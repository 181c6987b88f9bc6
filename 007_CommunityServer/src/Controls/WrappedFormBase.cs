/*
 * Builds an ASP.NET control from leader, form and trailer templates, can wrap its output in one
 * element, and hides itself when its display conditions fail at Load (for Init-timed conditions),
 * DataBind or PreRender. CreateChildControls clears and rebuilds the children. It then turns the
 * comma-separated ids in view state into sub-forms whose HostForm is this control, and finally
 * calls AttachChildControls. DataBind hands DataSource to each sub-form, and IsValid checks the
 * validation group and then each sub-form. The rendered visibility is the user's Visible value
 * ANDed with AutomatedVisible, and both live in view state.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Inner markup is parsed as properties such as the templates and DisplayConditions, not as
	/// child controls.
	/// </summary>
	[ParseChildren(true)]
	public abstract class WrappedFormBase : Control, IAttributeAccessor, INamingContainer
	{
		#region Variables

		/// <summary>
		/// CreateChildControls replaces this list; before that the getter hands out an empty list.
		/// </summary>
		private List<WrappedSubFormBase> _internalSubForms;
		private Conditions _displayConditions;
		private ITemplate _leaderTemplate;
		private ITemplate _trailerTemplate;
		private ITemplate _formTemplate;
		private object _dataSource;
		private string _containerId = string.Empty;
		private string _cssClass = string.Empty;
		private WrappedControlTag _tag = WrappedControlTag.Unknown;
		private StateBag attState;
		private System.Web.UI.AttributeCollection atts;
		private bool _isDataBound = false;
		private bool _renderWrapperFlag = true;

		#endregion

		#region Abstract Methods

		protected abstract void AttachChildControls();

		#endregion

		#region ViewState Properties

        /// <summary>
        /// Holds comma-separated ids; for example "a, b" is trimmed to "a" and "b" and each is
        /// looked up below this control; ids that are not found, or that do not resolve to a
        /// WrappedSubFormBase, are dropped.
        /// </summary>
        protected string InternalSubFormIds
        {
            get
            {
                return ((ViewState["InternalSubFormIds"] ?? string.Empty) as string);
            }
            set
            {
                ViewState["InternalSubFormIds"] = value;
            }
        }

		#endregion

		#region Properties

		protected List<WrappedSubFormBase> InternalSubForms
		{
			get
			{
				if(_internalSubForms == null)
					_internalSubForms = new List<WrappedSubFormBase>();
				return _internalSubForms;
			}
		}

		/// <summary>
		/// Holds comma-separated ids of controls that Page_PreRender sets invisible when this
		/// control ends up not visible.
		/// </summary>
		public virtual string ControlIdsToHideWhenNotVisible
		{
			get
			{
				return ((ViewState["ControlIdsToHideWhenNotVisible"] ?? string.Empty) as string);
			}
			set
			{
				ViewState["ControlIdsToHideWhenNotVisible"] = value;
			}
		}
        
		public virtual string CssClass
		{
			get
			{
				return _cssClass;
			}
			set
			{
				_cssClass = value;
			}
		}

		public virtual string ContainerId
		{
			get
			{
				return _containerId;
			}
			set
			{
				_containerId = value;
			}
		}

		public virtual WrappedControlTag Tag
		{
			get
			{
				return _tag;
			}
			set
			{
				_tag = value;
			}
		}

		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DefaultValue(null)]
		[Browsable(false)]
		[Description("Defines required conditions that must be met to display this control")]
		public virtual Conditions DisplayConditions
		{
			get
			{
				return _displayConditions;
			}
			set
			{
				// The conditions control is a child, so the old one is taken out of Controls
				// before the new one goes in.
				if (_displayConditions != null)
					Controls.Remove(_displayConditions);
				_displayConditions = value;
				Controls.Add(_displayConditions);
			}
		}

		[PersistenceMode(PersistenceMode.InnerProperty)]
        [DefaultValue(null)]
		[Browsable(false)]
        [Description("Defines the ITemplate to be rendered before the content of the control, if the control is rendered.")]
		public virtual ITemplate LeaderTemplate
		{
			get
			{
				return _leaderTemplate;
			}
			set
			{
				_leaderTemplate = value;
			}
		}

		protected virtual ITemplate GetFormTemplate()
		{
			return FormTemplate;
		}

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DefaultValue(null)]
		[Browsable(false)]
        [Description("Defines the ITemplate to be rendered after the content of the control, if the control is rendered.")]
		public virtual ITemplate TrailerTemplate
		{
			get
			{
				return _trailerTemplate;
			}
			set
			{
				_trailerTemplate = value;
			}
		}


		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DefaultValue(null)]
		[Browsable(false)]
		[Description("Defines the ITemplate to be rendered as the content of the form, if defined and the form is rendered.")]
		public virtual ITemplate FormTemplate
		{
			get
			{
				return _formTemplate;
			}
			set
			{
				_formTemplate = value;
			}
		}

        public virtual object DataSource
		{
			get
			{
				return _dataSource;
			}
			set
			{
				_dataSource = value;
			}
		}

		public virtual string ValidationGroup
		{
			get
			{
				return ((ViewState["ValidationGroup"] ?? string.Empty) as string);
			}
			set
			{
				ViewState["ValidationGroup"] = value;
			}
		}

        /// <summary>
        /// The collection is backed by a case-insensitive StateBag made on first access; reading it
        /// alone does not turn on the wrapper, because Render also checks Count.
        /// </summary>
        public virtual System.Web.UI.AttributeCollection Attributes
        {
            get
            {
                if (atts == null)
                {
                    attState = new StateBag(true);
                    atts = new System.Web.UI.AttributeCollection(attState);
                }
                return atts;
            }
        }

        string IAttributeAccessor.GetAttribute(string key)
        {
            return Attributes[key];
        }
        void IAttributeAccessor.SetAttribute(string key, string value)
        {
            Attributes.Add(key, value);
        }

        /// <summary>
        /// The getter returns base.Visible, which also reflects the parent's visibility; the setter
        /// keeps the requested value apart so that UpdateVisible can combine it with
        /// AutomatedVisible.
        /// </summary>
        public override bool Visible
        {
            get
            {
                return base.Visible; ;
            }
            set
            {
                ViewState["Visible"] = value;
                UpdateVisible();
            }
        }

        protected virtual ITemplate DefaultLeaderTemplate
        {
            get { return null; }
        }

        protected virtual ITemplate DefaultTrailerTemplate
        {
            get { return null; }
        }

		#region Automated Properties

        protected virtual bool AutomatedVisible
        {
            get
            {
                // A missing value, or a value that is not a bool, counts as true.
                return ((ViewState["AutomatedVisible"] ?? true) is bool ? (bool)(ViewState["AutomatedVisible"] ?? true) : true);
            }
            set
            {
                ViewState["AutomatedVisible"] = value;
                UpdateVisible();
            }
        }

        protected void UpdateVisible()
        {
            // Example: if Visible is set to true but a failed condition has made AutomatedVisible
            // false, base.Visible becomes false.
            base.Visible = ((ViewState["Visible"] ?? true) is bool ? (bool)(ViewState["Visible"] ?? true) : true) && AutomatedVisible;
        }

		#endregion


		#endregion

		#region Methods

		protected override void Render(HtmlTextWriter writer)
		{
            // The wrapper is written only when the flag allows it and at least one of Tag,
            // ContainerId, CssClass or a non-empty Attributes is set; with Tag Unknown and
            // CssClass "x" the output is a div with class x around the children.
            bool wrapperDisplayed = _renderWrapperFlag && (((Tag != WrappedControlTag.Unknown) || !string.IsNullOrEmpty(ContainerId) || !string.IsNullOrEmpty(CssClass) || (this.Attributes != null && this.Attributes.Count > 0)));
			string tag = (Tag != WrappedControlTag.Unknown) ? WrappedControlTagHelper.GetRenderedTagName(Tag) : "div";

			if (wrapperDisplayed)
			{
				writer.Write("<{0}", tag);
				if (!string.IsNullOrEmpty(ContainerId))
                    writer.Write(" id=\"{0}\"", ContainerId);
				if (!string.IsNullOrEmpty(CssClass))
					writer.Write(" class=\"{0}\"", CssClass);
				if (this.Attributes != null && this.Attributes.Count > 0)
				{
					foreach (string key in Attributes.Keys)
						writer.Write(" {0}=\"{1}\"", key, Attributes[key]);
				}
				writer.Write(">");
			}

			base.Render(writer);

            if (wrapperDisplayed)
                writer.Write("</{0}>", tag);
		}

        /// <summary>
        /// The flag is set for this one call and then reset, so that later plain RenderControl
        /// calls wrap again.
        /// </summary>
        public virtual void RenderControl(HtmlTextWriter writer, bool renderWrapper)
        {
            _renderWrapperFlag = renderWrapper;
            RenderControl(writer);
            _renderWrapperFlag = true;
        }

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
            // Conditions timed for Init are checked here rather than in OnInit.
            if (DisplayConditions != null && DisplayConditions.ProcessDuring == ConditionProcessEvent.Init && !DisplayConditions.Result)
                AutomatedVisible = false;
            // bind here if nothing has bound the form yet
			if (!_isDataBound)
				this.DataBind();
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// PreRenderComplete runs after every control's PreRender, so Page_PreRender sees the
			// final visibility, including hides made in OnPreRender.
			Page.PreRenderComplete += new EventHandler(Page_PreRender);
		}

		protected override void OnPreRender(EventArgs e)
		{
			if (DisplayConditions != null && DisplayConditions.ProcessDuring == ConditionProcessEvent.PreRender)
			{
				// A failed condition skips base.OnPreRender, so this control's PreRender event
				// does not fire.
				if (!DisplayConditions.Result)
				{
					AutomatedVisible = false;
					return;
				}
            }
			base.OnPreRender(e);
		}

		public override void DataBind()
		{
			// The sub-form list is filled in CreateChildControls, so it has to exist before the
			// loop below.
			EnsureChildControls();
            _isDataBound = true;
            // first data binding command triggers setting of automated visible to true
            if (DisplayConditions == null || DisplayConditions.ProcessDuring == ConditionProcessEvent.DataBind)
                AutomatedVisible = true;

            // we do data binding for display conditions
            if (DisplayConditions != null && DisplayConditions.ProcessDuring == ConditionProcessEvent.DataBind && !DisplayConditions.Result)
            {
                // Returning here also skips binding the sub-forms and the children.
                AutomatedVisible = false;
                return;
            }
            foreach (WrappedSubFormBase subForm in InternalSubForms)
            {
                // Every sub-form gets the same DataSource as this control.
                subForm.DataSource = DataSource;
                subForm.DataBind();
            }
			base.DataBind();
		}

        private void Page_PreRender(object sender, EventArgs e)
        {
            if (!Visible && !string.IsNullOrEmpty(ControlIdsToHideWhenNotVisible))
            {
                foreach (string controlId in ControlIdsToHideWhenNotVisible.Split(','))
                {
                    Control ctrl = CSControlUtility.Instance().FindControl(this, controlId);
                    if (ctrl != null)
                        ctrl.Visible = false;
                }
            }
        }

		/// <summary>
		/// Sub-forms run in the order their ids appear in InternalSubFormIds.
		/// </summary>
		protected virtual void ExecuteSubFormsBeforeCommit(object activeObject)
		{
			foreach (WrappedSubFormBase subForm in InternalSubForms)
				subForm.ApplyChangesBeforeCommit(activeObject);
		}

		protected virtual void ExecuteSubFormsAfterCommit(object activeObject)
		{
			foreach (WrappedSubFormBase subForm in InternalSubForms)
				subForm.ApplyChangesAfterCommit(activeObject);
		}


        /// <summary>
        /// The check stops at the first failure, and the page's validation group is checked before
        /// any sub-form.
        /// </summary>
        public virtual bool IsValid()
        {
            if (!CSControlUtility.Instance().IsValid(ValidationGroup, Page)) return false;
            foreach (WrappedSubFormBase subForm in InternalSubForms)
            {
                if (!subForm.IsValid())
                    return false;
            }
            return true;
        }

		#region CreateChildControls and associated methods

		protected override void CreateChildControls()
		{
			// The hierarchy is rebuilt from scratch, so any child view state saved for the old
			// children is cleared after the rebuild.
			Controls.Clear();

			CreateControlHierarchy();

			ClearChildViewState();

			List<WrappedSubFormBase> subForms = new List<WrappedSubFormBase>();
			WrappedSubFormBase subForm;
			if (!string.IsNullOrEmpty(InternalSubFormIds))
			{
				foreach(string subFormId in InternalSubFormIds.Split(','))
				{
					subForm = CSControlUtility.Instance().FindControl(this,subFormId.Trim()) as WrappedSubFormBase;
					if (subForm != null)
					{
						subForm.HostForm = this;
						subForms.Add(subForm);
					}
				}
			}
			// Sub-forms are found only after the templates are instantiated, because they live
			// inside those templates.
			_internalSubForms = subForms;

			AttachChildControls();
		}

		protected void CreateControlHierarchy()
		{
			// A default is stored through the property, so it stays in place on later rebuilds.
			if (LeaderTemplate == null)
				LeaderTemplate = DefaultLeaderTemplate;
			if (TrailerTemplate == null)
				TrailerTemplate = DefaultTrailerTemplate;
			AddPropertyControls();
			AddLeaderControls();
			AddFormControls();
			AddTrailerControls();
		}


		protected virtual void AddPropertyControls()
		{
			if (DisplayConditions != null)
				Controls.Add(DisplayConditions);
		}

        protected virtual void AddLeaderControls()
        {
            // start with any defined leader controls
			if (LeaderTemplate != null)
			{
				// The leader item gets a null data item, while the trailer item below gets
				// DataSource.
				WrappedControlDataItem item = new WrappedControlDataItem(null,0,0);
				LeaderTemplate.InstantiateIn(item);
				Controls.Add(item);
			}
        }

		protected virtual void AddFormControls()
		{
			ITemplate formTemplate = GetFormTemplate();
			if (formTemplate != null)
			{
                
                // add the defined form controls
				WrappedControlDataItem item = new WrappedControlDataItem(null, 0, 0);
				formTemplate.InstantiateIn(item);
                // determine if a form wrapper is defined. if there is
                // add the item to the wrapped and then add the wrapper as a child
                // to the underlying control... else add the container as the child
                // to the underlying control
                Control formWrapper = GetFormTemplateWrapper();
				if (formWrapper != null)
				{
                    formWrapper.Controls.Add(item);
					Controls.Add(formWrapper);
                }
				else
					Controls.Add(item);
			}
		}

        protected virtual Control GetFormTemplateWrapper()
        {
            return null;
        }

		protected virtual void AddTrailerControls()
		{
			// and finish with any defined trailer controls
			if (TrailerTemplate != null)
			{
				WrappedControlDataItem item = new WrappedControlDataItem(this.DataSource, 0, 0);
				TrailerTemplate.InstantiateIn(item);
				Controls.Add(item);
			}
		}

		#endregion

		#endregion
    }
}
