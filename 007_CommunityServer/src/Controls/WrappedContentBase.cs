using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Designed to inherit to make various content renderable.  Provides
	/// hooks in to default content and a Conditions feature to determine
	/// whether the content should be displayed
	/// </summary>
	[ParseChildren(true)]
    public abstract class WrappedContentBase : Control, IAttributeAccessor, INamingContainer
    {
        /// <summary>
        /// Cleared only for the duration of RenderControl(writer, false) and restored straight
        /// after.
        /// </summary>
        private bool _renderWrapperFlag = true;


		#region Properties

		/// <summary>
		/// Optional listing of ids to hide from the DOM in the event of this control not being visibile.
		/// </summary>
		public virtual string ControlIdsToHideWhenNotVisible
		{
			get
			{
				string result = ViewState["ControlIdsToHideWhenNotVisible"] as string;
				return result == null ? string.Empty : result;
			}
			set
			{
				ViewState["ControlIdsToHideWhenNotVisible"] = value;
			}
		}

		/// <summary>
		/// Wraps the rendered content of the control in an element with the specified id
		/// </summary>
		public virtual string ContainerId
		{
			get
            {
				string val = ViewState["ContainerId"] as string;
				return val == null ? string.Empty : val;
			}
			set { ViewState["ContainerId"] = value; }
		}

        /// <summary>
        /// Wraps the rendered content of the control in an element with the specified CSS class
        /// </summary>
        public virtual string CssClass
        {
            get {
				string val = ViewState["CssClass"] as string;
				return val == null ? string.Empty : val; 
			}
            set { ViewState["CssClass"] = value; }
        }

		/// <summary>
		/// Defines the element used to wrap this control when rendered.
		/// </summary>
		public virtual WrappedControlTag Tag
		{
			get
			{
				// An unset or non-enum value reads as Unknown, which means no tag was chosen.
				WrappedControlTag? val = ViewState["Tag"] as Nullable<WrappedControlTag>;
				return val == null ? WrappedControlTag.Unknown : val.Value;
			}
			set { ViewState["Tag"] = value; }
		}

		/// <summary>
		/// Determines whether the control should be rendered or not using non-control specific criteria
		/// </summary>
		/// <example>Display the control 10 seconds after the page loads</example>
		/// <example>Display the control to anonymous users only</example>
		/// <example>Display the control if the user has administrative privileges</example>
		/// <example>Display the control if the current Gallery has been approved</example>
		[PersistenceMode(PersistenceMode.InnerProperty),
		Browsable(false),
		DefaultValue(null),
		Description("Defines required conditions that must be met to display this control")]
		public virtual Conditions DisplayConditions
		{
			get { return _displayConditions; }
			// Removes the previous Conditions from Controls before adding the new one, so
			// reassigning never leaves two in the tree.
			set
			{
				if (_displayConditions != null)
				{
					Controls.Remove(_displayConditions);
				}
				_displayConditions = value;
				Controls.Add(_displayConditions);
			}
		}
		private Conditions _displayConditions;

		/// <summary>
		/// Defines the template content to be displayed before the default template content and any ContentTemplate.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty),
		Browsable(false),
		DefaultValue(null),
		Description("Defines the ITemplate to be rendered before the content of the control, if the control is rendered.")]
		public virtual ITemplate LeaderTemplate
		{
			get { return _leaderTemplate; }
			set { _leaderTemplate = value; }
		}
		private ITemplate _leaderTemplate;

		/// <summary>
		/// Defines the template content to be displayed after the template content and any ContentTemplate
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty),
		Browsable(false),
		DefaultValue(null),
		Description("Defines the ITemplate to be rendered after the content of the control, if the control is rendered.")]
		public virtual ITemplate TrailerTemplate
		{
			get { return _trailerTemplate; }
			set { _trailerTemplate = value; }
		}
		private ITemplate _trailerTemplate;

		/// <summary>
		/// For internal use only
		/// </summary>
		public virtual object DataSource
		{
			get { return _dataSource; }
			set { _dataSource = value; }
		}
		private object _dataSource;

		#endregion

        #region Attributes

        private System.Web.UI.AttributeCollection atts;
        private StateBag attState;

        /// <summary>
        /// Gets a collection of the arbitrary attributes (for rendering only) that do
        /// not correspond to properties on the control.
        /// </summary>
        public virtual System.Web.UI.AttributeCollection Attributes
        {
            get
            {
                // The backing StateBag is created on first access and tracks changes because of
                // the true argument.
                if (this.atts == null)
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
            Attributes.Add(key,value);
        }

        #endregion


        #region Private Visibility Related

        /// <summary>
        /// Normal control Visibility + Built-in common Visibility related activities
        /// </summary>
        public override bool Visible
        {
            get { return base.Visible; }
            // The requested value is stored separately so UpdateVisible can AND it with
            // AutomatedVisible; writing base.Visible directly would let a failed condition be
            // overridden.
            set
            {
                ViewState["Visible"] = value;
                UpdateVisible();
            }
        }

        /// <summary>
        /// Stores whether a condition check [typically] has visibility control
        /// </summary>
        protected virtual bool AutomatedVisible
        {
            get { return ViewState["AutomatedVisible"] as Nullable<bool> ?? true; }
            set
            {
                ViewState["AutomatedVisible"] = value;
                UpdateVisible();
            }
        }

        /// <summary>
        /// Defines what the Visibility button is set to with an implied AND logical operation
        /// between it and whatever base.Visible is set to.
        /// </summary>
        protected void UpdateVisible()
        {
            // Example: Visible set true but a condition set AutomatedVisible false gives
            // base.Visible false; unset values count as true.
            base.Visible = ((bool?)(ViewState["Visible"]) ?? true) && AutomatedVisible;
        }
        #endregion


		/// <summary>
		/// Defines the default content that should be displayed when the control 
		/// is rendered without any real content.
		/// </summary>
		/// <remarks>
		/// Should be overridden in inheriting classes to provide actual default content
		/// </remarks>
		/// <example>Image controls should implement this if they're meaningless without an image.</example>
		protected abstract void BindDefaultContent (Control control, IDataItemContainer dataItemContainer);

		protected virtual ITemplate DefaultLeaderTemplate
		{
			get { return null; }
		}

		protected virtual ITemplate DefaultTrailerTemplate
		{
			get { return null; }
		}

		protected virtual void CreateDefaultContentControls (Control control)
		{
		}

		/// <summary>
		/// Provides the default template for generating content within the control when OnDataBinding is fired by 
		/// the BindDefaultContent(Control, IDataItemContainer) method.  Should be overridden by inheriting controls.
		/// </summary>
		protected virtual ITemplate GetContentTemplate ()
		{
			return new SingleBoundItemTemplate(new SingleBoundItemTemplate.DataBinder(BindDefaultContent), new SingleBoundItemTemplate.ChildControlCreator(CreateDefaultContentControls));
		}

		/// <summary>
		/// Renders the 'system' view of the control, typically using wrapping through an anchor tag.
		/// </summary>
		protected override void Render (HtmlTextWriter writer)
		{
            // A wrapper is emitted only when a tag, id, class or extra attribute is present; with
            // none of them the content renders bare.
            bool needWrapper = _renderWrapperFlag && (Tag != WrappedControlTag.Unknown || !String.IsNullOrEmpty(ContainerId) || !String.IsNullOrEmpty(CssClass) || ((Attributes != null) && (Attributes.Count > 0)));
            // Without a chosen tag but with an id, class or attribute, a div is used.
            string tagName = (Tag == WrappedControlTag.Unknown) ? "div" : WrappedControlTagHelper.GetRenderedTagName(Tag);
            if (needWrapper)
            {
                writer.Write("<{0}", tagName);
                if(!String.IsNullOrEmpty(ContainerId))
                    writer.Write(" id=\"{0}\"", ContainerId);
                if (!String.IsNullOrEmpty(CssClass))
                    writer.Write(" class=\"{0}\"", CssClass);
                if ((Attributes != null) && (Attributes.Count > 0))
                {
                    foreach (string key in Attributes.Keys)
                    {
                        // Keys and values are written as given, without HTML encoding.
                        writer.Write(" {0}=\"{1}\"", key, Attributes[key]);
                    }
                }
                writer.Write(">");
            }

            base.Render(writer);

            if (needWrapper)
            {
                writer.Write("</{0}>", tagName);
            }
		}

        /// <summary>
        /// Renders whether a wrapper should be created for this control
        /// </summary>
        public virtual void RenderControl(HtmlTextWriter writer, bool renderWrapper)
        {
            // Restored to true afterwards so later ordinary renders wrap again.
            _renderWrapperFlag = renderWrapper;
            this.RenderControl(writer);
            _renderWrapperFlag = true;
        }

        #region Events

        protected override void OnLoad (EventArgs e)
		{
			base.OnLoad(e);

			// This applies a conditional check to the rendering of custom content up front (but after other events like PageLoad have triggered)
			if (DisplayConditions != null &&
				DisplayConditions.ProcessDuring == ConditionProcessEvent.PreLoad &&
				!DisplayConditions.Result)
			{
			    AutomatedVisible = false;
			}
		}

		/// <summary>
		/// Applies a Conditional check if defined with a process setting of PreRender to prevent rendering of this control
		/// </summary>
		protected override void OnPreRender (EventArgs e)
		{
			base.OnPreRender(e);

			if (DisplayConditions != null &&
				DisplayConditions.ProcessDuring == ConditionProcessEvent.PreRender &&
				!DisplayConditions.Result)
			{
			    // Returning here skips DataBind, so hidden content is never bound.
			    AutomatedVisible = false;
			    return;
			}

			// This does the only absolutely 100% required step, dataBind won't be called by default!
			if(! _isDataBound)
			{
				// Nothing else binds these controls automatically, so an unbound control is bound
				// here before rendering.
				DataBind();
			}
		}

        public override void DataBind()
        {
			// A failing DataBind-time condition hides the control and leaves _isDataBound false.
			if (DisplayConditions != null &&
				DisplayConditions.ProcessDuring == ConditionProcessEvent.DataBind &&
				!DisplayConditions.Result)
			{
				AutomatedVisible = false;
                return;
			}
			
			base.DataBind();
			_isDataBound = true;
        }

        bool _isDataBound;

		public virtual void EnsureDataBound()
		{
			if(! _isDataBound)
				DataBind();
		}

		protected virtual ConfigurationTriState RecreateChildControlsOnDataBind
		{
			get { return (ConfigurationTriState)(ViewState["RecreateChildControlsOnDataBind"] ?? ConfigurationTriState.AutoDetect); }
			set { ViewState["RecreateChildControlsOnDataBind"] = value; }
		}

		/// <summary>
		/// Starts as a fresh object so the first AutoDetect comparison always differs from any
		/// DataSource, forcing a rebuild.
		/// </summary>
		object _lastDataSource = new object();

        protected override void CreateChildControls()
		{
			// Rebuilds from scratch and drops child view state, since the old children's state
			// would not match the new hierarchy.
			Controls.Clear();
			CreateControlHierarchy();
			ClearChildViewState();
			_lastDataSource = DataSource;
		}

		protected override void OnDataBinding (EventArgs e)
		{
			// Rebuilds when forced, or under AutoDetect when DataSource is a different reference
			// than at the last build.
			if (RecreateChildControlsOnDataBind == ConfigurationTriState.True ||
				(RecreateChildControlsOnDataBind == ConfigurationTriState.AutoDetect  &&  _lastDataSource != DataSource))
			{
				// Need to make sure this control is visible when we create controls again as part of the event
				if (DisplayConditions == null || DisplayConditions.ProcessDuring == ConditionProcessEvent.DataBind)
				    AutomatedVisible = true;
			    
			    // Set before the call so EnsureChildControls inside the rebuild does not start a
			    // second build.
			    ChildControlsCreated = true;
				CreateChildControls();
			}
			else
			{
				EnsureChildControls();
			}
			base.OnDataBinding(e);
		}

		protected virtual void CreateControlHierarchy()
		{
			// Defaults are assigned to the public properties, so they persist for later rebuilds.
			if (LeaderTemplate == null)
				LeaderTemplate = this.DefaultLeaderTemplate;
			if (TrailerTemplate == null)
				TrailerTemplate = this.DefaultTrailerTemplate;

			AddPropertyControls();
			AddLeaderControls();
			AddContentControls();
			AddTrailerControls();
		}

		protected virtual void AddPropertyControls ()
		{
			// Re-added because CreateChildControls clears Controls, which removed the conditions
			// added by the setter.
			if (this.DisplayConditions != null)
				Controls.Add(DisplayConditions);
		}

		protected virtual void AddLeaderControls ()
		{
			if (LeaderTemplate != null)
			{
				// Each section gets its own data item over the same DataSource, so templates can
				// bind to the container's data.
				var item = new WrappedControlDataItem(DataSource, 0, 0);
				LeaderTemplate.InstantiateIn(item);
                
				Controls.Add(item);
			}
		}

		protected virtual void AddContentControls ()
		{
			ITemplate contentTemplate = GetContentTemplate();
			if (contentTemplate != null)
			{
                var item = new WrappedControlDataItem(DataSource, 0, 0);
				contentTemplate.InstantiateIn(item);

				Control wrapper = GetContentTemplateWrapper();
				if (wrapper == null)
				{
					Controls.Add(item);
				}
				else
				{
					wrapper.Controls.Add(item);
					this.Controls.Add(wrapper);
				}
			}
		}

		protected virtual Control GetContentTemplateWrapper ()
		{
			return null;
		}

		protected virtual void AddTrailerControls ()
		{
			if (TrailerTemplate != null)
			{
				var item = new WrappedControlDataItem(DataSource, 0, 0);
				TrailerTemplate.InstantiateIn(item);

				Controls.Add(item);
			}
		}

		protected override void OnInit(EventArgs e)
		{
            base.OnInit(e);
			// Hooked on PreRenderComplete so pruning happens after every control has settled its
			// visibility.
			Page.PreRenderComplete += Page_PreRender;
		}

        /// <summary>
        /// Handles core supplementary rendering behavior
        /// </summary>
        private void Page_PreRender(object sender, EventArgs e)
        {
            if (!Visible && !String.IsNullOrEmpty(ControlIdsToHideWhenNotVisible))
            {
                // Hide anything in the property related to this control
                foreach(string controlId in ControlIdsToHideWhenNotVisible.Split(','))
				{
				    Control prune = CSControlUtility.Instance().FindControl(this, controlId);
				    if (prune != null)
				        prune.Visible = false;
				}
            }
        }
		#endregion
	}
}
