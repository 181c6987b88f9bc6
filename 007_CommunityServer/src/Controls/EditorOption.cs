/*
 * Declares one name/value option for a text editor, stored in view state. It can optionally be
 * limited to an editor type given by name.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CommunityServer.Controls
{
	public class EditorOption : Control
	{
		private Type _editorType;

		public string Name
		{
			get { return (ViewState["Name"] as string) ?? string.Empty; }
			set { ViewState["Name"] = value; }
		}

		public string Value
		{
			get { return (ViewState["Value"] as string) ?? string.Empty; }
			set { ViewState["Value"] = value; }
		}

		public string Type
		{
			get { return (ViewState["Type"] as string) ?? string.Empty; }
			set { ViewState["Type"] = value; }
		}

		public Type EditorType
		{
			get
			{
				// Resolves the type name and caches the result. An empty name always yields null.
				if (this._editorType == null && !string.IsNullOrEmpty(this.Type))
				{
					this._editorType = System.Type.GetType(this.Type);
				}
				return this._editorType;
			}
		}
	}
}
