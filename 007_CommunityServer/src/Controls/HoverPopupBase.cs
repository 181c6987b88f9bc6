/*
 * Base for controls that show an activator element and pop up hidden content on hover.
 * CreateDefaultContentControls writes the activator tag and fills it and the popup from templates
 * built around the abstract binders. OnPreRender renders the popup content to a string and passes
 * it to the client HoverPopup.Register call. Render then hides that content, so it appears on the
 * page only inside the script.
 */
#region Using Directives

using System;
using System.IO;
using CommunityServer.Components;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using Valbeto.Glow;

#endregion

namespace CommunityServer.Controls
{
	public abstract class HoverPopupBase : WrappedContentBase
	{
		/// <summary>
		/// Set in CreateDefaultContentControls; OnPreRender and Render read it, and both do nothing
		/// to it while it is null.
		/// </summary>
		protected Control _popupContent;


		#region Options

		public virtual WrappedControlTag PopupActivatorTag
		{
			// Defaults to Span when nothing is stored in ViewState.
			get { return (WrappedControlTag)(ViewState["PopupActivatorTag"] ?? WrappedControlTag.Span); }
			set { ViewState["PopupActivatorTag"] = value; }
		}

		public string PopupActivatorCssClass
		{
			get { return ViewState["PopupActivatorCssClass"] as string ?? string.Empty; }
			set { ViewState["PopupActivatorCssClass"] = value; }
		}

		public string PopupActivatorHoverCssClass
		{
			get { return ViewState["PopupActivatorHoverCssClass"] as string ?? string.Empty; }
			set { ViewState["PopupActivatorHoverCssClass"] = value; }
		}

		#endregion

		#region Template related methods

		protected virtual void CreateDefaultPopupActivatorControls(Control control)
		{
		}

		protected abstract void BindDefaultPopupActivator(Control control, IDataItemContainer dataItemContainer);

		/// <summary>
		/// Subclasses may override this to return null, which leaves the activator tag empty.
		/// </summary>
		protected virtual ITemplate GetHoverPopupActivatorTemplate()
		{
			return new SingleBoundItemTemplate(new SingleBoundItemTemplate.DataBinder(BindDefaultPopupActivator), new SingleBoundItemTemplate.ChildControlCreator(CreateDefaultPopupActivatorControls));
		}

		protected virtual void CreateDefaultPopupContentControls(Control control)
		{
		}

		protected abstract void BindDefaultPopupContent(Control control, IDataItemContainer dataItemContainer);

		protected virtual ITemplate GetHoverPopupContentTemplate()
		{
			return new SingleBoundItemTemplate(new SingleBoundItemTemplate.DataBinder(BindDefaultPopupContent), new SingleBoundItemTemplate.ChildControlCreator(CreateDefaultPopupContentControls));
		}

		#endregion

		/// <summary>
		/// Empty because all content is built in CreateDefaultContentControls.
		/// </summary>
		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
		}

		protected override void CreateDefaultContentControls(Control control)
		{
			//Create Activator
			string activatorTagName = PopupActivatorTag != WrappedControlTag.Unknown ? WrappedControlTagHelper.GetRenderedTagName(PopupActivatorTag) : "span";
			// This id, ClientID plus "_Activator", is the same id the startup script passes to
			// HoverPopup.Register.
			control.Controls.Add(new LiteralControl(string.Format("<{0} id=\"{1}_Activator\"", activatorTagName, ClientID)));
			if (!string.IsNullOrEmpty(PopupActivatorCssClass))
				control.Controls.Add(new LiteralControl(string.Format(" class=\"{0}\"", PopupActivatorCssClass)));
			control.Controls.Add(new LiteralControl(">"));

			//User activator template if present, otherwise create default activator
			ITemplate popupActivatorTemplateInternal = GetHoverPopupActivatorTemplate();
			if (popupActivatorTemplateInternal != null)
			{
				// Both templates are bound to the control's DataSource as item 0.
				WrappedControlDataItem hoverPopupActivatorItem = new WrappedControlDataItem(DataSource, 0, 0);
				popupActivatorTemplateInternal.InstantiateIn(hoverPopupActivatorItem);
				control.Controls.Add(hoverPopupActivatorItem);
			}
			
			control.Controls.Add(new LiteralControl(string.Format("</{0}>", activatorTagName)));

			//Create popup content
			ITemplate popupContentTemplateInternal = GetHoverPopupContentTemplate();
			if (popupContentTemplateInternal != null)
			{
				WrappedControlDataItem hoverPopupContentItem = new WrappedControlDataItem(DataSource, 0, 0);
				popupContentTemplateInternal.InstantiateIn(hoverPopupContentItem);
				control.Controls.Add(hoverPopupContentItem);
				_popupContent = hoverPopupContentItem;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			
			ClientScripts.RegisterScriptsForPopupPanel(this);
			CSControlUtility.Instance().RegisterClientScriptResource(this, typeof(HoverPopupBase), "CommunityServer.Controls.Base.HoverPopupBase.js");

			// Visible is forced to true first because an invisible control renders nothing. Render
			// sets it false later, and PreRender runs before Render, so the string is captured
			// before the content is hidden.
			if (_popupContent != null)
			{
				StringWriter stringWriter = new StringWriter();
				HtmlTextWriter htmlWriter = new HtmlTextWriter(stringWriter);

				_popupContent.Visible = true;
				_popupContent.RenderControl(htmlWriter);
				// The script key is the ClientID, so each control instance registers one script.
				// The rendered content is JavaScript-encoded before being put into a quoted
				// argument.
				CSControlUtility.Instance().RegisterStartupScript(this, typeof(HoverPopupBase), ClientID, string.Format("<script type=\"text/javascript\">\n// <![CDATA[\nHoverPopup.Register('{0}_Activator','{1}','{2}','{3}');\n// ]]>\n</script>", ClientID, JavaScript.Encode(stringWriter.ToString()), PopupActivatorCssClass, PopupActivatorHoverCssClass), false);
			}
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// Hidden so the content is not written a second time in the page markup; it reaches
			// the page through the registered script.
			if(_popupContent != null)
				_popupContent.Visible = false;

			base.Render(writer);
		}
	}
}
