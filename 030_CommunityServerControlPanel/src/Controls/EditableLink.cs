/*
 * Link that administrators can edit in place. When the user is an administrator and AjaxFunction
 * is set, it renders as plain text inside an inline-editor div tied to AjaxClientID and
 * AjaxFunction; otherwise it renders like LiteralOrLink.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Controls;

namespace CommunityServer.ControlPanel.Controls
{
	public class EditableLink : LiteralOrLink
	{
		protected bool CanUserEdit
		{
			get
			{
				return CSContext.Current.User.IsAdministrator;
			}
		}


		private string _updateFunction;
		public string AjaxFunction
		{
			get { return _updateFunction; }
			set { _updateFunction = value; }
		}

		private string _ajaxID;
		public string AjaxClientID
		{
			get { return _ajaxID; }
			set { _ajaxID = value; }
		}

		override protected void Render(HtmlTextWriter writer)
		{
			bool wrap = CanUserEdit && !Globals.IsNullorEmpty(AjaxFunction);
			if (wrap)
			{
				// Clearing NavigateUrl makes LiteralOrLink write only the text, so the editor
				// wraps text rather than a link.
				NavigateUrl = null;
				InlineEditorHelper.RenderStartInLine(HtmlTextWriterTag.Div, writer, AjaxClientID, AjaxFunction);
			}

			base.Render(writer);

			if (wrap)
				InlineEditorHelper.RenderEndInLine(HtmlTextWriterTag.Div, writer);
		}
	}
}
