/*
 * Lets a post carry an ink drawing. AttachChildControls finds the checkbox and placeholder by ID,
 * adds a hidden InkData field, and injects an ink object plus script that loads the field into the
 * editor. DataBind registers a submit hook that copies the editor's ink back, and on the first
 * request it fills the field and checkbox from the stored ink. After commit,
 * ApplyChangesAfterCommit deletes, updates or creates the ink record from the posted field, and
 * calls SavePost when the post's InkID changes.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public abstract class PostInkSubForm : WrappedSubFormBase
	{
		/// <summary>
		/// The checkbox is optional; without it, ink counts as on whenever the sub-form is enabled.
		/// </summary>
		private CheckBox EnableInkCheckBox;
		private PlaceHolder InkEditorPlaceHolder;
		private HtmlInputHidden InkDataInputHidden; 

		public string EnableInkCheckBoxId
		{
			get { return (string)(ViewState["EnableInkCheckBoxId"] ?? string.Empty); }
			set { ViewState["EnableInkCheckBoxId"] = value; }
		}

		public string InkEditorPlaceHolderId
		{
			get { return (string)(ViewState["InkEditorPlaceHolderId"] ?? string.Empty); }
			set { ViewState["InkEditorPlaceHolderId"] = value; }
		}

		public string BackgroundImageUrl
		{
			get { return (string)(ViewState["BackgroundImageUrl"] ?? string.Empty); }
			set { ViewState["BackgroundImageUrl"] = value; }
		}


		public int InkEditorWidth
		{
			// Unset width and height default to 600 by 480 and size the ink object element.
			get { return (int)(ViewState["InkEditorWidth"] ?? 600); }
			set { ViewState["InkEditorWidth"] = value; }
		}

		public int InkEditorHeight
		{
			get { return (int)(ViewState["InkEditorHeight"] ?? 480); }
			set { ViewState["InkEditorHeight"] = value; }
		}

		public override Object DataSource
		{
			get { return base.DataSource; }
			set
			{
				if (value is Post || value == null)
					base.DataSource = value;
				else
					throw new InvalidCastException("DataSource must be a valid Post object");
			}
		}

		protected override void AttachChildControls()
		{
			//Lookup the form controls we will need
			EnableInkCheckBox = CSControlUtility.Instance().FindControl(this, EnableInkCheckBoxId) as CheckBox;
			InkEditorPlaceHolder = CSControlUtility.Instance().FindControl(this, InkEditorPlaceHolderId) as PlaceHolder;

			if (InkEditorPlaceHolder == null)
				throw new InvalidOperationException("InkEditorPlaceHolderId must be a valid PlaceHolder control to render a PostInkSubForm");

			InkDataInputHidden = new HtmlInputHidden();
			InkDataInputHidden.Name = "InkData";
			InkDataInputHidden.ID = "InkData";
			Controls.Add(InkDataInputHidden);

			// In this format string, {0} is this control's ClientID, used as the object's id and
			// as the prefix of the script variables and the Save function. {1} is the hidden
			// field's ClientID and {2} the encoded background URL. Doubled braces are literal
			// braces. With a background set, Save stores ink combined with the image. Otherwise it
			// stores the raw ink data. A browser without ink support hides the object.
			const string scriptBlock = @"
            <script type=""text/javascript"">
            // <![CDATA[
            var {0}_ic = document.getElementById('{0}');
            var {0}_hc = document.getElementById('{1}');

            if({0}_ic != null) 
            {{ 
                if({0}_ic.InkEnabled)
                {{
                    {0}_ic.InkData = {0}_hc.value;
                    if ('{2}' != '')
                    {{
                        {0}_ic.BackgroundImageStyle = 2;
                        {0}_ic.BackgroundImageURL = '{2}';
                    }}
                }}
                else
                    {0}_ic.style.display = 'none';
            }}

            function {0}_Save()
            {{
                try {{
                    if ('{2}' != '')
                        {0}_hc.value = {0}_ic.InkWithEmbeddedCombinedImageInkString;
                    else
                        {0}_hc.value = {0}_ic.InkData;
                }} catch (e) {{ }}
            }}
            // ]]>
            </script>";
            InkEditorPlaceHolder.Controls.Add(new LiteralControl(string.Format("<object id=\"{0}\" height=\"{3}\" width=\"{2}\" classid=\"{1}#InkWeb.InkArea\" ViewAsText=\"ViewAsText\"></object>", ClientID, Globals.GetSiteUrls().InkDll, InkEditorWidth, InkEditorHeight)));
            InkEditorPlaceHolder.Controls.Add(new LiteralControl(string.Format(scriptBlock, ClientID, InkDataInputHidden.ClientID, JavaScript.Encode(ResolveUrl(BackgroundImageUrl)))));
        }

		public override void ApplyChangesAfterCommit(Object activeObject)
		{
			EnsureChildControls();

			// A Section exposed by the host form takes precedence over the current section.
			Section section = GetPropertyFromHostForm<Section>() ?? CSControlUtility.Instance().GetCurrentSection(this);
			Post post = activeObject as Post;
			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);

			if (!Visible || !IsValid() || section == null || post == null || !EnableSubForm(section, post))
				return;
            
			//If ink was switched off, remove any Ink object from this post
			if (EnableInkCheckBox != null && EnableInkCheckBox.Checked == false)
			{
				if (post.HasInk)
				{
					InkData ink = new InkData();
					ink.SectionID = section.SectionID;
					ink.InkID = post.InkID;
					Ink.Delete(ink);
					post.InkID = -1;
					//This happens as the data is submitted, so we need to immediately commit the changes
					SavePost(post);
				}
				return;
			}
			//Check to see if there is a value in the hidden field
			if (!string.IsNullOrEmpty(InkDataInputHidden.Value) && InkDataInputHidden.Value != "undefined")
			{
				//If this post already has an ink object, then we simply need to update the existing value
				//Otherwise we need to create a new ink object and associate it with this post
				if (post.HasInk)
				{
					// An InkID that no longer resolves gets a new record, and the post is
					// repointed and saved; an update alone leaves InkID, so no save.
					InkData ink = Ink.Get(post.InkID);
					if (ink != null)
					{
						ink.InkString = InkDataInputHidden.Value;
						ink.DateUpdated = DateTime.Now;
						Ink.Update(ink);
					}
                    else
                    {
                        ink = new InkData();
                        ink.UserID = csContext.User.UserID;
                        ink.SectionID = section.SectionID;
                        ink.InkString = InkDataInputHidden.Value;
                        ink.DateUpdated = DateTime.Now;
                        ink.ApplicationType = post.ApplicationType;
                        post.InkID = Ink.Add(ink);
                        SavePost(post);
                    }
				}
				else
				{
					InkData ink = new InkData();
					ink.UserID = csContext.User.UserID;
					ink.SectionID = section.SectionID;
					ink.InkString = InkDataInputHidden.Value;
					ink.DateUpdated = DateTime.Now;
					ink.ApplicationType = post.ApplicationType;
					post.InkID = Ink.Add(ink);
					SavePost(post);
				}
			}
			else
			{
				//The field is empty so, delete the Ink object
				if (post.HasInk)
				{
					InkData ink = new InkData();
					ink.SectionID = section.SectionID;
					ink.InkID = post.InkID;
					Ink.Delete(ink);
					post.InkID = -1;
					//This happens as the data is submitted, so we need to immediately commit the changes
					SavePost(post);
				}
			}
		}

		/// <summary>
		/// Derived forms persist the post here; it is called only after InkID changes.
		/// </summary>
		protected abstract void SavePost(Post post);

		public override void DataBind()
		{
			base.DataBind();

			Section section = GetPropertyFromHostForm<Section>() ?? CSControlUtility.Instance().GetCurrentSection(this);
			Post post = DataSource as Post;

			if (section == null || !EnableSubForm(section, post))
			{
				AutomatedVisible = false;
				return;
			}

			// Stored ink is copied into the field only on the first request; on postback the field
			// keeps the posted value.
			if (post != null && !Page.IsPostBack)
			{
				if (EnableInkCheckBox != null)
					EnableInkCheckBox.Checked = post.HasInk;

				if (post.HasInk)
				{
					InkData ink = Ink.Get(post.InkID);
					if (ink != null)
						InkDataInputHidden.Value = ink.InkString;
		   }

               
			}

			// Keyed by ClientID, so each instance adds its own Save call to form submission once.
			Page.ClientScript.RegisterOnSubmitStatement(typeof(PostInkSubForm), ClientID + "submit", string.Format("{0}_Save();", ClientID));
		}

		protected virtual Boolean EnableSubForm(Section section, Post post)
		{
			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
			// Requires the site's and the user's ink settings and InkPost permission on the
			// section.
			return csContext.SiteSettings.EnableInk && csContext.User.EnableInk && Permissions.ValidatePermissions(section, Permission.InkPost, csContext.User);
		}

		public override Boolean IsEnabled()
		{
			Section section = GetPropertyFromHostForm<Section>() ?? CSControlUtility.Instance().GetCurrentSection(this);
			Post post = DataSource as Post;

			if (section == null)
				return false;

			// Ensures the checkbox has been looked up before its state is read.
			EnsureChildControls();

			if (EnableInkCheckBox != null && !EnableInkCheckBox.Checked)
				return false;

			return EnableSubForm(section, post);
		}
	}
}
