using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.ComponentModel;
using CommunityServer.Components;
using Content = CommunityServer.Components.Content;

namespace CommunityServer.Controls
{
	/// <summary>
	/// A content (static content)
	/// </summary>
	public class ContentPart : WrappedContentBase
	{

		private ITemplate _defaultContentTemplate;
		/// <summary>
		/// Gets or sets the template to rendered when the default content of the control is rendered
		/// </summary>
		[
		DefaultValue((string)null),
		Description("Defines the ITemplate to be rendered as the default content of the control, if defined and the control is rendered."),
		PersistenceMode(PersistenceMode.InnerProperty),
		Browsable(false)
		]
		public virtual ITemplate DefaultContentTemplate
		{
			get
			{
				return _defaultContentTemplate;
			}
			set
			{
				_defaultContentTemplate = value;
			}
		}

		private Content _content;

		/// <summary>
		/// Gets or sets the name of the content
		/// </summary>
		public string ContentName
		{
			get
			{
				return (string)ViewState["ContentName"] ?? string.Empty;
			}
			set
			{
				ViewState["ContentName"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the ID of the content
		/// </summary>
		public int ContentID
		{
			get
			{
				return (int)(ViewState["ContentID"] ?? -1);
			}
			set
			{
				ViewState["ContentID"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the data being bound
		/// </summary>
		/// <value></value>
		public override object DataSource
		{
			get
			{
				if (_content == null)
				{
					// A positive ID wins over the name; the ID default of -1 and an empty name
					// leave the content null.
					if (ContentID > 0)
					{
						_content = Contents.GetContent(ContentID, true);
					}
					else if (!string.IsNullOrEmpty(ContentName))
					{
						_content = Contents.GetContent(ContentName);
					}
				}
				return _content;
			}
			set
			{
				if (value is Content)
				{
					_content = value as Content;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid Content object");
				}
			}
		}

		/// <summary>
		/// Set whether the Control is automatically visible.
		/// </summary>
		public override bool Visible
		{
			get
			{
				// With no content the control never renders, whatever Visible was set to.
				if(DataSource == null)
					return false;

				return base.Visible;
			}
			set
			{
				base.Visible = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the content is read only (will not display edit link or be editable) and whether the default content will be applied
		/// wraps the ViewState["ReadOnly"]
		/// </summary>
		public virtual bool ReadOnly
		{
			get
			{
				// Non-administrators are always read-only, regardless of the stored setting.
				if(!CSControlUtility.Instance().GetCurrentCSContext(Page).User.IsAdministrator)
					return true;

				return(bool)(ViewState["ReadOnly"] ?? false);
			}
			set
			{
				ViewState["ReadOnly"] = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the default content will be manageable or just applied to this instance of the control.  If set to false the
		/// user will not be able to manage the default content (or see an edit option)
		/// wraps the ViewState["EditDefaultContent"]
		/// </summary>
		public virtual bool EditDefaultContent
		{
			get
			{
				return (bool)(ViewState["EditDefaultContent"] ?? true);
			}
			set
			{
				ViewState["EditDefaultContent"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the default css class name for the content
		/// </summary>
		public virtual string ContentCssClass
		{
			get
			{
				return (string)ViewState["ContentCssClass"] ?? string.Empty;
			}
			set
			{
				ViewState["ContentCssClass"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the tooltip to use when hovering over the content
		/// </summary>
		public virtual string ToolTip
		{
			get
			{
				return (string)ViewState["ToolTip"] ?? "Double click to edit";
			}
			set
			{
				ViewState["ToolTip"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the css class name to use when the user hovers over the content
		/// </summary>
		public virtual string ContentHoverCssClass
		{
			get
			{
				return (string)ViewState["ContentHoverCssClass"] ?? string.Empty;
			}
			set
			{
				ViewState["ContentHoverCssClass"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the modal width when the user edits.
		/// </summary>
		public int ModalWidth
		{
			get
			{
				return (int)(ViewState["ModalWidth"] ?? 640);
			}
			set
			{
				ViewState["ModalWidth"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the modal height when the user edits.
		/// </summary>
		public int ModalHeight
		{
			get
			{
				return (int)(ViewState["ModalHeight"] ?? 510);
			}
			set
			{
				ViewState["ModalHeight"] = value;
			}
		}

		/// <summary>
		/// Binds the default content to the control
		/// </summary>
		/// <param name="control"></param>
		/// <param name="dataItemContainer"></param>
		protected override void BindDefaultContent(Control control, System.Web.UI.IDataItemContainer dataItemContainer)
		{
			Content content = (Content)DataSource;
			Control wrapper = control;

			if(content != null)
			{
				// Editable content gets a wrapping div carrying the hover styling and the
				// double-click editor, and all later output goes inside it.
				if(!ReadOnly)
				{
					var containerControl = new HtmlGenericControl("div");
					containerControl.ID = "content";
					wrapper.Controls.Add(containerControl);

					containerControl.Attributes["title"] = Globals.HtmlEncode(ToolTip);
					containerControl.Attributes["onmouseover"] = "this.className='" + ContentHoverCssClass + "';";
					containerControl.Attributes["onmouseout"] = "this.className='" + ContentCssClass + "';";
					// The client ID is passed only when default content is editable; a true result
					// from the modal reloads the page.
					containerControl.Attributes["ondblclick"] = ModalHelper.BuildHandler(Page, GetModalEditUrl() + "?contentid=" + ContentID + "&contentname=" + ContentName + ((EditDefaultContent) ? ("&clientid=" + Globals.UrlEncode(containerControl.ClientID)) : ""), ModalWidth, ModalHeight, "new Function('result', 'if (result) { window.location = window.location; };')", true);

					if (!string.IsNullOrEmpty(ContentCssClass))
						containerControl.Attributes["class"] = ContentCssClass;

					wrapper = containerControl;
				}

				// Forced blank output takes precedence over stored, formatted and template
				// content.
				if (ForceBlankContent)
				{
					wrapper.Controls.Add(new LiteralControl(GetBlankContent()));
				}
				else if (content.Exists || !String.IsNullOrEmpty(content.FormattedBody))
				{
					wrapper.Controls.Add(new LiteralControl(content.RenderedBody(PostTarget.Web)));
				}
				else if (DefaultContentTemplate != null)
				{
					var defaultContentControl = new Control();
					DefaultContentTemplate.InstantiateIn(defaultContentControl);
					wrapper.Controls.Add(defaultContentControl);
					// The template is data bound only after it has been added to the control tree.
					defaultContentControl.DataBind();
				}
				else
				{
					wrapper.Controls.Add(new LiteralControl(GetBlankContent()));
				}
			}
			else
			{
				wrapper.Controls.Add(new LiteralControl(GetBlankContent()));
			}
		}

		/// <summary>
		/// Gets or sets whether blank content should be displayed in the content area no matter what (renders &nbsp;
		/// by default, wraps the ViewState["ForceBlankContent"]
		/// </summary>
		protected virtual bool ForceBlankContent
		{
			get
			{
				return (bool)(ViewState["ForceBlankContent"] ?? false);
			}
			set
			{
				ViewState["ForceBlankContent"] = value;
			}
		}

		/// <summary>
		/// Gets content to render for blank content
		/// </summary>
		/// <returns></returns>
		protected virtual string GetBlankContent()
		{
			return "&nbsp;";
		}

		/// <summary>
		/// Gets the url to use for modal editing of content
		/// </summary>
		/// <returns></returns>
		protected virtual string GetModalEditUrl()
		{
			return Contents.EditContentUrl();
		}
	}
}
