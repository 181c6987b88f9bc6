/*
 * Collects EditorOption children from markup and drops any other parsed content. It applies each
 * option that has no type or whose type equals the editor's exact runtime type.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CommunityServer.Controls
{
	public class EditorOptions : Control
	{
		protected override void AddParsedSubObject(object obj)
		{
			if (obj is EditorOption)
			{
				base.AddParsedSubObject(obj);
			}
		}

		public void ApplyEditorOptions(ITextEditor editor)
		{
			Type editorType = editor.GetType();

			foreach (EditorOption option in this.Controls)
			{
				if (string.IsNullOrEmpty(option.Type) || editorType == option.EditorType)
				{
					editor.ApplyConfigurationOption(option.Name, option.Value);
				}
			}
		}
	}
}
