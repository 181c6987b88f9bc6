using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Controls
{
	/// <summary>
	///		<para>
	///			Renders a single checkbox control representing a single Post
	///		</para>
	///		<wiki-setting name="CommunityServer.Controls.PostCheckBox.GetDefaultOutput" type="ControlDevelopment" update="true" getFromControlID="PostCheckBox" />
	/// </summary>
	public class PostCheckBox : WrappedContentBase
	{

		#region Private Members

		private CommunityServer.Components.Post _post;

		#endregion

		#region Public Members

		/// <summary>
		/// The name of the checkbox
		/// </summary>
		public string Name
		{
			get
			{
				return (string)ViewState["Name"] ?? "PostCheckBox";
			}
			set
			{
				ViewState["Name"] = value;
			}
		}

		#endregion

		#region Protected Methods

		/// <summary>
		///		Displays the checkbox
		/// </summary>
		protected override void BindDefaultContent(System.Web.UI.Control control, IDataItemContainer dataItemContainer)
		{
			CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);

			Post post = DataSource as Post;
			if (post == null)
			{
				this.AutomatedVisible = false;
				return;
			}

			bool selected = false;
			// GetValues returns every value posted under this name, so several checkboxes sharing
			// one name can each be matched; it is null when none of them was checked or on the
			// first request.
			string[] formKeys = Page.Request.Form.GetValues(Name);
			if (formKeys != null)
			{
				foreach (string key in formKeys)
				{
					// Comparison is by the decimal string of PostID, the same text written into
					// the value attribute below, so the posted value round-trips exactly.
					if (key == post.PostID.ToString())
					{
						selected = true;
						break;
					}
				}
			}

			// Name is written into the markup without encoding, and the checked state comes from
			// the posted form rather than view state.
			control.Controls.Add(new LiteralControl(String.Format("<input type=\"checkbox\" name=\"{0}\" value=\"{1}\"{2}/>", Name, post.PostID, selected ? " checked=\"checked\"" : "")));
		}

		#endregion

		#region Public Properties

		/// <summary>
		///		Gets or sets the data source for this control
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_post == null)
				{
					_post = CSControlUtility.Instance().GetCurrentPost(this);
				}
				return _post;
			}
			set
			{
				// Only a Post is accepted; assigning null or any other type throws, so DataSource
				// cannot be cleared through this setter.
				if (value is CommunityServer.Components.Post)
					_post = value as Post;
				else
					throw new InvalidCastException("DataSource must be a valid Post object");
			}
		}

		#endregion
	}
}
