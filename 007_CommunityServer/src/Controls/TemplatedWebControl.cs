using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// A control whose markup is an external skin (.ascx) of the current theme: on creation it
	/// checks access (Authorize), loads the skin from the theme's Skins folder into Control and
	/// lets the inheriting control find its parts in it (AttachChildControls).
	/// </summary>
	[ParseChildren(true)]
	public abstract class TemplatedWebControl : WebControl, INamingContainer
	{
		private Control _skin;

		/// <summary>
		/// The loaded skin.
		/// </summary>
		protected Control Control
		{
			get
			{
				EnsureChildControls();
				return _skin;
			}
		}

		/// <summary>
		/// Overrides the skin file named by the control (a file of the theme's Skins folder).
		/// </summary>
		public virtual string SkinName
		{
			get { return ViewState["SkinName"] as string; }
			set { ViewState["SkinName"] = value; }
		}

		/// <summary>
		/// The folder the Skins folder is loaded from (the site's skin unless overridden).
		/// </summary>
		protected virtual string SkinPath
		{
			get { return Globals.GetSkinPath(); }
		}

		/// <summary>
		/// The skin file of the control, by default "Skin-" + the control's type name + ".ascx".
		/// </summary>
		protected virtual string ExternalSkinFileName
		{
			get { return "Skin-" + GetType().Name + ".ascx"; }
		}

		/// <summary>
		/// The skin file of the control within the given subfolder of the Skins folder.
		/// </summary>
		protected string CreateExternalSkinFileName(string path)
		{
			return path.TrimEnd('/') + "/Skin-" + GetType().Name + ".ascx";
		}

		/// <summary>
		/// Finds the parts of the loaded skin the control works with.
		/// </summary>
		protected abstract void AttachChildControls();

		/// <summary>
		/// Checks that the current user may use the control; throws when not. Default: anyone.
		/// </summary>
		protected virtual void Authorize()
		{
		}

		protected override void OnInit(EventArgs e)
		{
			Authorize();
			base.OnInit(e);
		}

		protected override void CreateChildControls()
		{
			Controls.Clear();

			string skinFile = string.IsNullOrEmpty(SkinName) ? ExternalSkinFileName : SkinName;
			_skin = Page.LoadControl(SkinPath + "/Skins/" + skinFile);
			_skin.ID = "_";
			Controls.Add(_skin);

			AttachChildControls();
		}

		protected IText FindText(string id)
		{
			return TextManager.Create(Control.FindControl(id));
		}

		protected IButton FindButton(string id)
		{
			return ButtonManager.Create(Control.FindControl(id));
		}

		/// <summary>
		/// Renders the skin only (no element of its own).
		/// </summary>
		protected override void Render(HtmlTextWriter writer)
		{
			RenderContents(writer);
		}
	}
}
