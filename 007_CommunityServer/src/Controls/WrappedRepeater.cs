using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CommunityServer.Controls
{
	/// <summary>
	/// A Repeater with the features of <see cref="WrappedContentBase"/>: it can be wrapped in an
	/// element (Tag, ContainerId, CssClass, Attributes), hidden by DisplayConditions, framed by
	/// Leader/Trailer templates, and shows NoneTemplate when there is nothing to list. Like the
	/// other wrapped controls it binds itself before rendering when nothing bound it.
	/// </summary>
	[ParseChildren(true), PersistChildren(false)]
	public class WrappedRepeater : Repeater, IAttributeAccessor
	{
		private bool _renderWrapperFlag = true;
		private bool _isDataBound;
		private Conditions _displayConditions;
		private ITemplate _leaderTemplate;
		private ITemplate _trailerTemplate;
		private ITemplate _noneTemplate;
		private System.Web.UI.AttributeCollection _attributes;

		#region Properties

		/// <summary>
		/// Wraps the rendered content of the control in an element with the specified id
		/// </summary>
		public virtual string ContainerId
		{
			get { return ViewState["ContainerId"] as string ?? string.Empty; }
			set { ViewState["ContainerId"] = value; }
		}

		/// <summary>
		/// Wraps the rendered content of the control in an element with the specified CSS class
		/// </summary>
		public virtual string CssClass
		{
			get { return ViewState["CssClass"] as string ?? string.Empty; }
			set { ViewState["CssClass"] = value; }
		}

		/// <summary>
		/// Defines the element used to wrap this control when rendered.
		/// </summary>
		public virtual WrappedControlTag Tag
		{
			get { return (WrappedControlTag)(ViewState["Tag"] ?? WrappedControlTag.Unknown); }
			set { ViewState["Tag"] = value; }
		}

		/// <summary>
		/// Whether the header and footer are shown when there are no items (default false).
		/// </summary>
		public virtual bool ShowHeaderFooterOnNone
		{
			get { return (bool)(ViewState["ShowHeaderFooterOnNone"] ?? false); }
			set { ViewState["ShowHeaderFooterOnNone"] = value; }
		}

		[PersistenceMode(PersistenceMode.InnerProperty), Browsable(false), DefaultValue(null)]
		public virtual Conditions DisplayConditions
		{
			get { return _displayConditions; }
			set
			{
				if (_displayConditions != null)
					Controls.Remove(_displayConditions);
				_displayConditions = value;
				if (_displayConditions != null)
					Controls.Add(_displayConditions);
			}
		}

		[PersistenceMode(PersistenceMode.InnerProperty), Browsable(false), DefaultValue(null), TemplateContainer(typeof(WrappedControlDataItem))]
		public virtual ITemplate LeaderTemplate
		{
			get { return _leaderTemplate; }
			set { _leaderTemplate = value; }
		}

		[PersistenceMode(PersistenceMode.InnerProperty), Browsable(false), DefaultValue(null), TemplateContainer(typeof(WrappedControlDataItem))]
		public virtual ITemplate TrailerTemplate
		{
			get { return _trailerTemplate; }
			set { _trailerTemplate = value; }
		}

		/// <summary>
		/// Rendered in place of the items when the data source holds none.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty), Browsable(false), DefaultValue(null), TemplateContainer(typeof(WrappedControlDataItem))]
		public virtual ITemplate NoneTemplate
		{
			get { return _noneTemplate; }
			set { _noneTemplate = value; }
		}

		public virtual System.Web.UI.AttributeCollection Attributes
		{
			get
			{
				if (_attributes == null)
					_attributes = new System.Web.UI.AttributeCollection(new StateBag(true));
				return _attributes;
			}
		}

		string IAttributeAccessor.GetAttribute(string key)
		{
			return Attributes[key];
		}

		void IAttributeAccessor.SetAttribute(string key, string value)
		{
			Attributes[key] = value;
		}

		#endregion

		#region Visibility

		public override bool Visible
		{
			get { return base.Visible; }
			set
			{
				ViewState["Visible"] = value;
				UpdateVisible();
			}
		}

		/// <summary>
		/// Visibility set by the control itself (a failed condition, nothing to show); ANDed with Visible.
		/// </summary>
		protected virtual bool AutomatedVisible
		{
			get { return (bool)(ViewState["AutomatedVisible"] ?? true); }
			set
			{
				ViewState["AutomatedVisible"] = value;
				UpdateVisible();
			}
		}

		protected void UpdateVisible()
		{
			base.Visible = ((bool?)ViewState["Visible"] ?? true) && AutomatedVisible;
		}

		#endregion

		#region Binding

		/// <summary>
		/// Marks the list for binding again: the next PreRender (or EnsureDataBound) binds it anew.
		/// </summary>
		public virtual void FlagForDataBinding()
		{
			_isDataBound = false;
			RequiresDataBinding = true;
		}

		public virtual void EnsureDataBound()
		{
			if (!_isDataBound)
				DataBind();
		}

		public override void DataBind()
		{
			if (DisplayConditions != null &&
				DisplayConditions.ProcessDuring == ConditionProcessEvent.DataBind &&
				!DisplayConditions.Result)
			{
				AutomatedVisible = false;
				return;
			}

			_isDataBound = true;
			base.DataBind();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if (DisplayConditions != null &&
				DisplayConditions.ProcessDuring == ConditionProcessEvent.Load &&
				!DisplayConditions.Result)
			{
				AutomatedVisible = false;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if (DisplayConditions != null &&
				DisplayConditions.ProcessDuring == ConditionProcessEvent.PreRender &&
				!DisplayConditions.Result)
			{
				AutomatedVisible = false;
				return;
			}

			// Nothing else binds these controls, so an unbound (or re-flagged) list binds here.
			if (!_isDataBound)
				DataBind();
		}

		/// <summary>
		/// Adds the controls set through properties (query overrides, conditions) before the
		/// items; dataBinding tells whether the items come from the data source or view state.
		/// </summary>
		protected virtual void AddPropertyControls(bool dataBinding)
		{
			if (DisplayConditions != null)
				Controls.Add(DisplayConditions);
		}

		protected override void CreateControlHierarchy(bool useDataSource)
		{
			AddPropertyControls(useDataSource);

			if (LeaderTemplate != null)
				AddTemplate(LeaderTemplate, useDataSource);

			int first = Controls.Count;
			base.CreateControlHierarchy(useDataSource);

			if (Items.Count == 0)
			{
				if (!ShowHeaderFooterOnNone)
				{
					// Header and footer are the only items the base added: take them out again.
					for (int i = Controls.Count - 1; i >= first; i--)
						if (Controls[i] is RepeaterItem)
							Controls.RemoveAt(i);
				}

				if (NoneTemplate != null)
				{
					WrappedControlDataItem none = AddTemplate(NoneTemplate, useDataSource);
					if (ShowHeaderFooterOnNone && FooterTemplate != null)
					{
						// The none content goes between header and footer.
						Controls.Remove(none);
						Controls.AddAt(Controls.Count - 1, none);
					}
				}
			}

			if (TrailerTemplate != null)
				AddTemplate(TrailerTemplate, useDataSource);
		}

		private WrappedControlDataItem AddTemplate(ITemplate template, bool dataBinding)
		{
			WrappedControlDataItem item = new WrappedControlDataItem(dataBinding ? DataSource : null, 0, 0);
			template.InstantiateIn(item);
			Controls.Add(item);
			if (dataBinding)
				item.DataBind();
			return item;
		}

		protected override RepeaterItem CreateItem(int itemIndex, ListItemType itemType)
		{
			return new WrappedRepeaterItem(itemIndex, itemType);
		}

		#endregion

		#region Rendering

		protected override void Render(HtmlTextWriter writer)
		{
			bool needWrapper = _renderWrapperFlag && (Tag != WrappedControlTag.Unknown || !string.IsNullOrEmpty(ContainerId) || !string.IsNullOrEmpty(CssClass) || Attributes.Count > 0);
			string tagName = (Tag == WrappedControlTag.Unknown) ? "div" : WrappedControlTagHelper.GetRenderedTagName(Tag);
			if (needWrapper)
			{
				writer.Write("<{0}", tagName);
				if (!string.IsNullOrEmpty(ContainerId))
					writer.Write(" id=\"{0}\"", ContainerId);
				if (!string.IsNullOrEmpty(CssClass))
					writer.Write(" class=\"{0}\"", CssClass);
				foreach (string key in Attributes.Keys)
					writer.Write(" {0}=\"{1}\"", key, Attributes[key]);
				writer.Write(">");
			}

			RenderChildren(writer);

			if (needWrapper)
				writer.Write("</{0}>", tagName);
		}

		/// <summary>
		/// Renders the control with or without its wrapping element.
		/// </summary>
		public virtual void RenderControl(HtmlTextWriter writer, bool renderWrapper)
		{
			_renderWrapperFlag = renderWrapper;
			RenderControl(writer);
			_renderWrapperFlag = true;
		}

		#endregion
	}
}
