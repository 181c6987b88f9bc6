/*
 * Renders one value taken from a bound data object as encoded text, optionally wrapped in a
 * hyperlink and shortened with an ellipsis. DataBind hides the control when there is no data
 * source. AddContentControls instantiates the content template, places it inside the link from
 * GetContentTemplateWrapper, and adds a hidden ellipsis container after it. BindDefaultContent
 * reads a Property or ExtendedAttribute, formats it by type, applies a resource or Text format,
 * truncates, encodes and emits a literal. Truncate can reveal the ellipsis only if that container
 * already exists, and subclasses resolve DataSource to viewable or taggable content with extra
 * named properties.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using Valbeto.Common;
using Valbeto.DynamicConfiguration.Components;


namespace CommunityServer.Controls
{
	/// <summary>
	/// Base for controls that show one formatted value of DataSource, with subclasses choosing the
	/// link through GetHyperLink; every setting except the ellipsis template is stored in
	/// ViewState.
	/// </summary>
	public abstract class ObjectDataBase : PreTemplatedWrappedContentBase, IText, ITextControl
	{
	    /// <summary>
	    /// Link returned by GetHyperLink, kept so Truncate can put the full untruncated text in its
	    /// tooltip.
	    /// </summary>
	    private HyperLink _wrapperLink;
		/// <summary>
		/// Container for the ellipsis template; it is created hidden, and its Visible flag is what
		/// EnableTruncationEllipsis reads and writes.
		/// </summary>
		private Control _truncationEllipsisControl;
		private ITemplate _truncationEllipsisTemplate;

		/// <summary>
		/// Returns the link that wraps the content, or null for no link.
		/// </summary>
		protected abstract HyperLink GetHyperLink();

		/// <summary>
		/// Property takes priority; ExtendedAttribute is read only when the property yields empty
		/// output.
		/// </summary>
		protected override void BindDefaultContent( Control control, IDataItemContainer dataItemContainer )
		{
			string output = string.IsNullOrEmpty( Property ) ? string.Empty : FormatProperty( Property, GetPropertyValue( Property ) );

			if ( string.IsNullOrEmpty( output ) && !string.IsNullOrEmpty( ExtendedAttribute ) )
				output = FormatExtendedAttribute( ExtendedAttribute, GetExtendedAttributeValue( ExtendedAttribute ) );

			// When a source was named but produced nothing (or, with EnsureVisibleHtml, only
			// markup with no visible content), the whole control is hidden instead of falling back
			// to Text or the resource string.
			if (!string.IsNullOrEmpty(Property) || !string.IsNullOrEmpty(ExtendedAttribute))
			{
				if ((EnsureVisibleHtml && !CSControlUtility.Instance().HtmlContainsContent(output)) ||
				    (!EnsureVisibleHtml && string.IsNullOrEmpty(output)))
				{
					this.AutomatedVisible = false;
					return;
				}
			}
			
			// Non-empty output becomes argument {0} of the resource string or Text; for example
			// Text "({0})" with output "5" gives "(5)".
			if ( !string.IsNullOrEmpty( output ) )
			{
				if ( !string.IsNullOrEmpty( ResourceName ) )
					output = string.Format( ResourceManager.GetString( ResourceName, ResourceFile ), output );
				else if ( Text != string.Empty )
					output = string.Format( Text, output );
			}
			else
			{
				// Reached only when neither Property nor ExtendedAttribute is set, since a named
				// but empty source already hid the control above; the resource string or Text is
				// then shown as is.
				if ( !string.IsNullOrEmpty( ResourceName ) )
					output = ResourceManager.GetString( ResourceName, ResourceFile );
				else if ( Text != string.Empty )
					output = Text;
			}

			if ( !string.IsNullOrEmpty( output ) )
			{
				// TruncateAt defaults to -1, so truncation is off unless set to zero or more.
				if ( TruncateAt >= 0 )
					output = Truncate( output );

				// Truncation runs before encoding, so the length limit counts raw characters
				// rather than encoded entities.
				output = CSControlUtility.Instance().Encode( output, Encoding ); ;
				control.Controls.Add( new LiteralControl( output ) );
			}
			else
				this.AutomatedVisible = false;
		}

		/// <summary>
		/// Shortens value to TruncateAt with Formatter.MaxLength after removing any HTML, so a cut
		/// never lands inside a tag; values at or under the limit still have their HTML removed.
		/// When text is actually cut, the ellipsis is shown and the full text goes into the link
		/// tooltip.
		/// </summary>
		protected virtual string Truncate( string value )
		{
			if ( !string.IsNullOrEmpty( value ) && TruncateAt >= 0 )
			{
				if ( value.Length > TruncateAt )
				{
					string fullValue = string.Empty;

					//need to remove html, or we'll break in the middle of something.
					if (CSControlUtility.Instance().ContainsHtml(value))
						value = Formatter.RemoveHtml(value);

					string truncatedValue = Formatter.MaxLength(value, TruncateAt);
					// Comparing lengths makes the ellipsis appear only when MaxLength really
					// shortened the text.
					if (truncatedValue.Length < value.Length)
					{
						EnableTruncationEllipsis = true;
						fullValue = value;
						value = truncatedValue;
					}

					// A tooltip already set, for example from LinkTitleText in
					// GetContentTemplateWrapper, is kept.
					if (!String.IsNullOrEmpty(fullValue) && _wrapperLink != null && String.IsNullOrEmpty(_wrapperLink.ToolTip))
						_wrapperLink.ToolTip = Globals.HtmlDecode(fullValue);
				}
				else
				{
					if (CSControlUtility.Instance().ContainsHtml(value))
						value = Formatter.RemoveHtml(value);
				}

			}
			return value;
		}

		/// <summary>
		/// Reads the named property from DataSource through DataBinder; returns an empty string
		/// when there is no source or no name.
		/// </summary>
		protected virtual object GetPropertyValue( string property )
		{
			if ( DataSource != null && !string.IsNullOrEmpty( property ) )
				return DataBinder.GetPropertyValue( DataSource, property );
			else
				return string.Empty;
		}

		/// <summary>
		/// Throws InvalidCastException when DataSource is not ExtendedAttributes, so naming an
		/// ExtendedAttribute on other data fails at bind time.
		/// </summary>
		protected virtual string GetExtendedAttributeValue( string extendedAttribute )
		{
			if ( DataSource != null && !string.IsNullOrEmpty( extendedAttribute ) )
			{
				if ( DataSource is ExtendedAttributes )
					return ( (ExtendedAttributes)DataSource ).GetExtendedAttribute( extendedAttribute );
				else
					throw new InvalidCastException( DataSource.GetType().FullName + " does not support extended attributes." );
			}
			else
				return string.Empty;
		}

		/// <summary>
		/// Converts a raw value to text by type; DateTime, int and double MinValue mean "no value"
		/// and yield an empty string, which makes BindDefaultContent hide the control.
		/// </summary>
		protected virtual string FormatProperty( string property, object value )
		{
			if ( value == null )
				return string.Empty;

			if ( value is DateTime )
			{
				DateTime date = (DateTime)value;
				if ( date == DateTime.MinValue )
					return string.Empty;

				// With a FormatString the date is first converted to the current user's time zone
				// and then formatted; without one Formatter.FormatDate is used.
				if ( string.IsNullOrEmpty( this.FormatString ) )
					return Formatter.FormatDate( date, this.IncludeTimeInDate );
				else
                    return CSControlUtility.Instance().GetCurrentCSContext(this.Page).User.GetTimezone(date).ToString(this.FormatString);
			}
			if ( value is bool )
				return Formatter.FormatBoolean( (bool)value );
			else if ( value is int )
			{
				int number = (int)value;
				if ( number == Int32.MinValue )
					return string.Empty;

				if ( string.IsNullOrEmpty( this.FormatString ) )
					return Formatter.FormatNumber( number );
				else
					return number.ToString( this.FormatString );
			}
			if ( value is double )
			{
				double number = (double)value;
				if ( number == Double.MinValue )
					return string.Empty;

				if ( string.IsNullOrEmpty( this.FormatString ) )
					return Formatter.FormatNumber( number );
				else
					return number.ToString( this.FormatString );
			}
			else
				return value.ToString();
		}

		/// <summary>
		/// Hook for subclasses; the base returns the attribute text unchanged.
		/// </summary>
		protected virtual string FormatExtendedAttribute( string extendedAttribute, string value )
		{
			return value;
		}

		/// <summary>
		/// Applies URL modifications, CSS class, target, rel, tab index and tooltip from this
		/// control's settings to the subclass's link; returns null when the subclass supplies no
		/// link.
		/// </summary>
		protected override Control GetContentTemplateWrapper()
		{ 
			_wrapperLink = GetHyperLink();

			if (_wrapperLink != null)
			{
				if (!string.IsNullOrEmpty(LinkQueryStringModification) || !string.IsNullOrEmpty(LinkTargetLocationModification))
					_wrapperLink.NavigateUrl = CSControlUtility.Instance().ApplyUrlModification(_wrapperLink.NavigateUrl, this.LinkQueryStringModification, this.LinkTargetLocationModification);

				if (!string.IsNullOrEmpty(LinkCssClass))
					_wrapperLink.CssClass = LinkCssClass;

				if (!string.IsNullOrEmpty(LinkTarget))
					_wrapperLink.Target = LinkTarget;

				if (!string.IsNullOrEmpty(LinkRel))
					_wrapperLink.Attributes["rel"] = LinkRel;

				// Zero leaves the link's own tab index untouched.
				if (LinkTabIndex != 0)
					_wrapperLink.TabIndex = LinkTabIndex;

				// A resource-based title wins over LinkTitleText.
				if (!string.IsNullOrEmpty(LinkTitleResourceName))
					_wrapperLink.ToolTip = ResourceManager.GetString(LinkTitleResourceName, LinkTitleResourceFile);
				else if (!string.IsNullOrEmpty(LinkTitleText))
					_wrapperLink.ToolTip = LinkTitleText;
			}

			return _wrapperLink;
		}

		/// <summary>
		/// With no data source the control is hidden and no child binding happens at all.
		/// </summary>
		public override void DataBind()
		{
			if ( this.DataSource == null )
			{
				AutomatedVisible = false;
				return;
			}

			base.DataBind();
		}

		/// <summary>
		/// Adds server controls to a control's Controls collection.
		/// </summary>
		protected override void AddContentControls()
		{
			ITemplate displayTemplate = GetContentTemplate();

			if ( displayTemplate != null )
			{
				// The container carries DataSource as its data item so bindings inside the
				// template can reach it.
				WrappedControlDataItem container = new WrappedControlDataItem( DataSource, 0, 0 );
				displayTemplate.InstantiateIn( container );

				Control wrapperControl = GetContentTemplateWrapper();

				if ( wrapperControl == null )
					this.Controls.Add( container );
				else
				{
					wrapperControl.Controls.Add( container );
					this.Controls.Add( wrapperControl );
				}

				//add any truncation ellipsis
				ITemplate truncationEllipsisTemplate = GetTruncationEllipsisTemplate();
				if (truncationEllipsisTemplate != null)
				{
					_truncationEllipsisControl = new WrappedControlDataItem(DataSource, 0, 0);
					truncationEllipsisTemplate.InstantiateIn(_truncationEllipsisControl);

					// The ellipsis follows the content inside the link when there is one, so it
					// becomes part of the link.
					if (wrapperControl == null)
						this.Controls.Add(_truncationEllipsisControl);
					else
						wrapperControl.Controls.Add(_truncationEllipsisControl);

					// Starts hidden; Truncate turns it on only when text is actually cut.
					_truncationEllipsisControl.Visible = false;

				}
			}
		}

		/// <summary>
		/// When true, output counts as empty if HtmlContainsContent finds no visible content in it.
		/// </summary>
		public virtual bool EnsureVisibleHtml
		{
			get { return (bool)(ViewState["EnsureVisibleHtml"] ?? false); }
			set { ViewState["EnsureVisibleHtml"] = value; }
		}

        public virtual string TruncationEllipsisText
        {
            // Defaults to "...", used by BindTruncationEllipsisContent when no ellipsis resource
            // name is set.
            get { return (string)(ViewState["TruncationEllipsisText"] ?? "..."); }
            set { ViewState["TruncationEllipsisText"] = value; }
        }

        public virtual string TruncationEllipsisResourceName
        {
            get { return (string)(ViewState["TruncationEllipsisResourceName"] ?? string.Empty); }
            set { ViewState["TruncationEllipsisResourceName"] = value; }
        }

        public virtual string TruncationEllipsisResourceFile
        {
            get { return (string)(ViewState["TruncationEllipsisResourceFile"] ?? string.Empty); }
            set { ViewState["TruncationEllipsisResourceFile"] = value; }
        }

		public virtual bool IgnoreLinkPermissions
		{
			get { return (bool)(ViewState["IgnoreLinkPermissions"] ?? false); }
			set { ViewState["IgnoreLinkPermissions"] = value; }
		}

		public virtual string LinkQueryStringModification
		{
			get { return (string)(ViewState["LinkQueryStringModification"] ?? string.Empty); }
			set { ViewState["LinkQueryStringModification"] = value; }
		}

		public virtual string LinkTargetLocationModification
		{
			get { return (string)(ViewState["LinkTargetLocationModification"] ?? string.Empty); }
			set { ViewState["LinkTargetLocationModification"] = value; }
		}

		public virtual string LinkCssClass
		{
			get { return (string)(ViewState["LinkCssClass"] ?? string.Empty); }
			set { ViewState["LinkCssClass"] = value; }
		}

		public virtual string LinkTarget
		{
			get { return (string)(ViewState["LinkTarget"] ?? string.Empty); }
			set { ViewState["LinkTarget"] = value; }
		}

		public virtual short LinkTabIndex
		{
			get { return (short)(ViewState["LinkTabIndex"] ?? (short)0); }
			set { ViewState["LinkTabIndex"] = value; }
		}

	    public virtual string LinkRel
	    {
			get { return (string)(ViewState["LinkRel"] ?? string.Empty); }
			set { ViewState["LinkRel"] = value; }
	    }

		public virtual string LinkTitleText
		{
			get { return (string)(ViewState["LinkTitleText"] ?? string.Empty); }
			set { ViewState["LinkTitleText"] = value; }
		}

		public virtual string LinkTitleResourceName
		{
			get { return (string)(ViewState["LinkTitleResourceName"] ?? string.Empty); }
			set { ViewState["LinkTitleResourceName"] = value; }
		}

		public virtual string LinkTitleResourceFile
		{
			get { return (string)(ViewState["LinkTitleResourceFile"] ?? string.Empty); }
			set { ViewState["LinkTitleResourceFile"] = value; }
		}

		#region IText Members

		/// <summary>
		/// Part of IText: the control is its own Control.
		/// </summary>
		public System.Web.UI.Control Control
		{
			get { return this; }
		}

		public virtual string Text
		{
			get { return (string)(ViewState["Text"] ?? string.Empty); }
			set { ViewState["Text"] = value; }
		}

		public virtual string ResourceName
		{
			get { return (string)(ViewState["ResourceName"] ?? string.Empty); }
			set { ViewState["ResourceName"] = value; }
		}

		public virtual string ResourceFile
		{
			get { return (string)(ViewState["ResourceFile"] ?? string.Empty); }
			set { ViewState["ResourceFile"] = value; }
		}

		#endregion

		public virtual string Property
		{
			get { return (string)(ViewState["Property"] ?? string.Empty); }
			set { ViewState["Property"] = value; }
		}

		public virtual string ExtendedAttribute
		{
			get { return (string)(ViewState["ExtendedAttribute"] ?? string.Empty); }
			set { ViewState["ExtendedAttribute"] = value; }
		}

		public virtual string FormatString
		{
			get { return (string)(ViewState["FormatString"] ?? string.Empty); }
			set { ViewState["FormatString"] = value; }
		}

		public virtual bool IncludeTimeInDate
		{
			get { return (bool)(ViewState["IncludeTimeInDate"] ?? default ( bool)); }
			set { ViewState["IncludeTimeInDate"] = value; }
		}

		public virtual ContentEncoding Encoding
		{
			get { return (ContentEncoding)(ViewState["Encoding"] ?? ContentEncoding.None); }
			set { ViewState["Encoding"] = value; }
		}

		/// <summary>
		/// Returns -1 when unset, which disables truncation.
		/// </summary>
		public virtual int TruncateAt
		{
			get
			{
				object viewState = ViewState["TruncateAt"];
				return ( viewState == null ) ? -1 : (int)viewState;
			}
			set { ViewState["TruncateAt"] = value; }
		}

		[
		Browsable( false ),
		DefaultValue( (string)null ),
		PersistenceMode( PersistenceMode.InnerProperty ),
		Description("Defines the ITemplate to be rendered after the content of the control when the content is truncated.")
		]
		public virtual ITemplate TruncationEllipsisTemplate
		{
			get { return _truncationEllipsisTemplate; }
			set { _truncationEllipsisTemplate = value; }
		}

		/// <summary>
		/// Reads false and ignores writes while no ellipsis container exists, that is before
		/// AddContentControls has run.
		/// </summary>
		protected virtual bool EnableTruncationEllipsis
		{
			get { return _truncationEllipsisControl != null && _truncationEllipsisControl.Visible; }
			set
			{
				if (_truncationEllipsisControl != null)
					_truncationEllipsisControl.Visible = value;
			}
		}

		protected virtual ITemplate GetTruncationEllipsisTemplate()
		{
			if (TruncationEllipsisTemplate == null)
			{
				return DefaultTruncationEllipsisTemplate;
			}
			else
			{
				return TruncationEllipsisTemplate;
			}
		}

		/// <summary>
		/// Builds a new template on each read that binds through BindTruncationEllipsisContent and
		/// creates its children through CreateDefaultTruncationEllipsisControls.
		/// </summary>
		protected virtual ITemplate DefaultTruncationEllipsisTemplate
		{
			get
			{
				return new SingleBoundItemTemplate(
					new SingleBoundItemTemplate.DataBinder( BindTruncationEllipsisContent ),
					new SingleBoundItemTemplate.ChildControlCreator( CreateDefaultTruncationEllipsisControls ) );
			}
		}

		/// <summary>
		/// A resource string wins over TruncationEllipsisText; when both are empty nothing is
		/// added.
		/// </summary>
		protected virtual void BindTruncationEllipsisContent( Control control, IDataItemContainer dataItemContainer )
		{
			if (!string.IsNullOrEmpty(TruncationEllipsisResourceName))
				control.Controls.Add(new LiteralControl(ResourceManager.GetString(TruncationEllipsisResourceName, TruncationEllipsisResourceFile)));
			else if (!string.IsNullOrEmpty(TruncationEllipsisText))
				control.Controls.Add(new LiteralControl(TruncationEllipsisText));
		}

		/// <summary>
		/// Empty hook: the default ellipsis template creates no child controls before binding.
		/// </summary>
		protected virtual void CreateDefaultTruncationEllipsisControls( Control control )
		{
		}

	}

	/// <summary>
	/// Shows a value of IViewableContent and, when LinkTo is View, wraps it in a link to the
	/// content's Uri.
	/// </summary>
	public class ViewableContentData : ObjectDataBase
	{
		private IViewableContent _content = null;

		protected override HyperLink GetHyperLink()
		{
			HyperLink control = null;

			if ( LinkTo != ViewableContentLinkTo.Nothing )
			{
				IViewableContent content = DataSource as IViewableContent;

				if ( content != null )
				{
					switch ( LinkTo )
					{
						case ViewableContentLinkTo.View:
							{
								Uri url = content.Uri;

								// A missing Uri while LinkTo is View hides the whole control, not
								// just the link.
								if ( url == null )
									this.AutomatedVisible = false;
								else
								{
									control = new HyperLink();
									control.NavigateUrl = url.ToString();
								}
							}
							break;
					}
				}
			}

			return control;
		}

		/// <summary>
		/// Maps a few property names, compared in lower case, to IViewableContent members; any
		/// other name falls back to reflection in the base. ContentHtml and TitleHtml are rendered
		/// for the web target.
		/// </summary>
		protected override object GetPropertyValue( string property )
		{
			if ( !string.IsNullOrEmpty( property ) && DataSource != null )
			{
				IViewableContent content = DataSource as IViewableContent;

				switch ( property.ToLower() )
				{
					case "contenthtml":
						return content.ContentHtml (PostTarget.Web);
					case "titlehtml":
                        return content.TitleHtml(PostTarget.Web);
					case "uri":
						Uri uri = content.Uri;
						// A null Uri becomes an empty string, which hides the control in
						// BindDefaultContent.
						return ( uri == null ) ? string.Empty : uri.ToString();
					case "date":
						return content.Date;
					case "applicationtype":
						return content.ApplicationType;
				}
			}
			return base.GetPropertyValue( property );
		}

		#region Public

		/// <summary>
		/// The first read with nothing assigned asks CSControlUtility for the current viewable
		/// content for this control and caches it; the setter rejects anything that is not
		/// IViewableContent, including null.
		/// </summary>
		public override object DataSource
		{
			get
			{
				if ( _content == null )
					_content = CSControlUtility.Instance().GetCurrentViewableContent(this);
				return _content;
			}
			set
			{
				if ( value is IViewableContent )
				{
					_content = value as IViewableContent;
				}
				else
					throw new InvalidCastException( "DataSource must be a valid IViewableContent object" );
			}
		}

		public ViewableContentLinkTo LinkTo
		{
			// The default of Nothing means no link is created.
			get { return (ViewableContentLinkTo)( ViewState["LinkTo"] ?? ViewableContentLinkTo.Nothing ); }
			set { ViewState["LinkTo"] = value; }
		}

		#endregion
	}

	/// <summary>
	/// Adds a "tags" property on top of the viewable content properties.
	/// </summary>
	public class TaggableContentData : ViewableContentData
	{
		/// <summary>
		/// Separate from the base class's field; this class's DataSource override reads and writes
		/// only this one.
		/// </summary>
		ITaggableContent _content = null;

		/// <summary>
		/// Same lazy lookup as the base, but for taggable content; because it overrides DataSource,
		/// the base GetPropertyValue and GetHyperLink also see this object.
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_content == null)
					_content = CSControlUtility.Instance().GetCurrentTaggableContent(this);

				return _content;
			}
			set
			{
				if (value is ITaggableContent)
				{
					_content = value as ITaggableContent;
				}
				else
					throw new InvalidCastException("DataSource must be a valid ITaggableContent object");
			}
		}

		protected override object GetPropertyValue(string property)
		{
			if (!string.IsNullOrEmpty(property) && DataSource != null)
			{
				ITaggableContent content = DataSource as ITaggableContent;

				switch (property.ToLower())
				{
					case "tags":
						string[] tags = content.Tags;

						// For example tags {"a", "b"} give "a, b"; null or no tags give an empty
						// string, which hides the control.
						if (tags != null && tags.Length > 0)
							return String.Join(", ", tags);
						else
							return String.Empty;
				}
			}

			return base.GetPropertyValue(property);
		}
	}
}
