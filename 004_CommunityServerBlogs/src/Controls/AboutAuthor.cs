/*
 * Fills a themed author box with the display name and profile biography of the user named by
 * UserName. It writes them into the "username" and "bio" text slots that AttachChildControls finds
 * in the skin, so DataBind must run after those are attached. At pre-render the whole box is
 * cleared and hidden unless the bio slot exists and holds text, so a user without a biography
 * shows nothing.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
    public class AboutAuthor : WeblogThemedControl
    {

		private string _userName;
		public string UserName 
		{
			get { return _userName; }
			set { _userName = value; }
		}

        private IText bio;
		private IText name;
		
		public AboutAuthor()
		{
		}

		public override void DataBind()
		{
			base.DataBind ();

            if (!Globals.IsNullorEmpty(UserName))
            {
                User user = Users.GetUser(0, UserName, false, true);
                if (user != null)
                {
                    if (name != null)
                    {
                        name.Text = user.DisplayName;
                    }

                    if (bio != null)
                        if (!Globals.IsNullorEmpty(user.Profile.Bio))
                            bio.Text = user.Profile.Bio;
                }
            }
        }

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);
			if(bio == null || Globals.IsNullorEmpty(bio.Text))
			{
                Controls.Clear();
                Visible = false;
			}
		}

		protected override void AttachChildControls()
		{
			bio = FindText("bio");
			name = FindText("username");
		}
	}
}
