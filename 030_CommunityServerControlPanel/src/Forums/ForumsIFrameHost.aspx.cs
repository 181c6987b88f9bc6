/*
 * Runs inside an iframe of a forum admin screen and edits either a forum section or a forum group
 * chosen by query string. Load shows one editor based on GroupID and SectionID. Save and Delete
 * then act on whichever editor is visible and answer with a startup script that calls functions on
 * window.top, so the parent page can update or remove the matching tree node. Names placed inside
 * those scripts pass through EncodeJavaScriptString first.
 */
using System;
using System.Text;
using ComponentArt.Web.UI;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Discussions.Components;


namespace CommunityServer.ControlPanel.Forums
{
	public class ForumsIFrameHost : BaseForumPage
	{
		protected SectionEditControl SectionEdit1;
		protected GroupEditControl GroupEdit1;
		protected StatusMessage Status;
		protected ResourceLinkButton SaveButton;
		protected ResourceLinkButton DeleteButton;

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			this.SaveButton.Click += new EventHandler(this.SaveButton_Click);
			this.DeleteButton.Click += new EventHandler(this.DeleteButton_Click);
			Load += new System.EventHandler(this.Page_Load);
			base.OnInit(e);
		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			Status.Visible = false;
			CSContext context = CSContext.Current;
			// Missing or unreadable IDs fall back to 0 for group and section, and -1 for the
			// parent section.
			int groupID = context.GetIntFromQueryString("GroupID", 0);
			int sectionID = context.GetIntFromQueryString("SectionID", 0);
			int parentSectionID = context.GetIntFromQueryString("ParentSectionID", -1);
			// A positive group with any nonzero section selects the section editor. SectionID -1
			// means a new forum: GroupID=3&SectionID=-1 gives an empty Forum, while SectionID=5
			// loads forum 5. A group alone selects the group editor, and anything else hides both
			// editors and both buttons.
			if(groupID > 0 &&  sectionID != 0 )
			{
				SectionEdit1.SectionID = sectionID;
				SectionEdit1.ParentSectionID = parentSectionID;
				SectionEdit1.GroupID = groupID;
				SectionEdit1.Visible = true;
				SaveButton.Visible = true;

				if( sectionID != -1)
				{
					SectionEdit1.Section = CommunityServer.Discussions.Components.Forums.GetForum(sectionID, false, true);		
				}
				else
				{
					SectionEdit1.Section = new Forum();
				}

				// Delete is offered only when the editor reports that it allows deletion.
				DeleteButton.Visible = SectionEdit1.AllowDelete;
			}
			else if(groupID > 0)
			{
				GroupEdit1.GroupID = groupID;
				GroupEdit1.Visible = true;
				SaveButton.Visible = true;
				DeleteButton.Visible = GroupEdit1.AllowDelete;
			}
			else
			{
				GroupEdit1.Visible = false;
				SectionEdit1.Visible = false;
				DeleteButton.Visible = false;
				SaveButton.Visible = false;
			}			
		}

		private void SaveButton_Click(object sender, EventArgs e)
		{
			if( ! CSContext.Current.User.IsForumAdministrator)
			{
				throw new CSException(CSExceptionType.AccessDenied);
			}

			bool saved = false;

			const string redirectScript = @"
					<script type=""text/javascript"">
						{0};
					</script>";

			string sectionJScript = redirectScript;

			if(!Page.IsValid)
			{
				return;
			}

            if (SectionEdit1.Visible)
            {
                saved = SectionEdit1.Save();
                string updateSectionNodeMethod = "window.top.updateSectionNode('{0}', '{1}', '{2}', '{3}')";
                string newSectionNodeScript =
                    string.Format(updateSectionNodeMethod, SectionEdit1.GroupID, SectionEdit1.SectionID, EncodeJavaScriptString(SectionEdit1.Section.Name), SectionEdit1.Section.IsActive);
                sectionJScript = string.Format(sectionJScript, newSectionNodeScript);
            }
            
			if(GroupEdit1.Visible)
			{
				saved = GroupEdit1.Save();
                string newGroupNodeScript = string.Format("window.top.updateGroupNode('{0}', '{1}')", GroupEdit1.GroupID, EncodeJavaScriptString(GroupEdit1.CurrentGroupName));
                sectionJScript = string.Format(sectionJScript, newGroupNodeScript);
            }

			// The script is registered only when the editor's Save returned true, so a failed save
			// leaves the parent tree unchanged.
			if(saved)
			{
				Page.ClientScript.RegisterStartupScript(typeof(ForumsIFrameHost), "Redirect",  sectionJScript, false);
			}
		}

		private static string EncodeJavaScriptString(string value)
		{
			if(value == null)
				return string.Empty;

			StringBuilder sb = new StringBuilder(value.Length);
			foreach(char c in value)
			{
				if(c < 0x20 || c == '\\' || c == '\'' || c == '"' || c == '<' || c == '>' || c == '&' || c == '\u2028' || c == '\u2029')
					sb.AppendFormat("\\u{0:x4}", (int)c);
				else
					sb.Append(c);
			}
			return sb.ToString();
		}


		/// <summary>
		/// Registers only a script. It calls window.top.DeleteSelected with the group and section
		/// IDs, passing -1 as the section for a group, and then resets the location of the
		/// sectionEditFrame frame.
		/// </summary>
		private void DeleteButton_Click(object sender, EventArgs e)
		{
			string redirectScript = @"
					<script type=""text/javascript"">
						{0};
						window.frames[""sectionEditFrame""].location.href = null;
					</script>";
			
			if(SectionEdit1.Visible)
			{
                string deleteSectionMethod = string.Format("window.top.DeleteSelected('{0}', '{1}')",
                                                           SectionEdit1.GroupID, SectionEdit1.SectionID);
                
				redirectScript = string.Format(redirectScript, deleteSectionMethod);
			}
			if(GroupEdit1.Visible)
			{
                string deleteGroupMethod = string.Format("window.top.DeleteSelected('{0}', '{1}')", GroupEdit1.GroupID, -1);

                redirectScript = string.Format(redirectScript, deleteGroupMethod);
            }

			Page.ClientScript.RegisterStartupScript(typeof(ForumsIFrameHost), "Redirect",  redirectScript, false);
		}
	}
}
