/*
 * Control that renders a user file as literal HTML produced by FileViewers. DataSource is the file
 * set by the page or, on first read, the file from the control's context. Width, Height and
 * ViewType (defaults 0, 0 and Post) go to the viewer unchanged.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class UserFileViewer : WrappedContentBase
	{
		#region Private Properties

		private UserFile _userFile;

		#endregion

		#region Overrides Public

		public override object DataSource
		{
			get
			{
				if (_userFile == null)
				{
					_userFile = CSControlUtility.Instance().GetCurrentUserFile(this);
				}
				return _userFile;
			}
			set
			{
				if (value is UserFile)
				{
					_userFile = value as UserFile;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid UserFile object");
				}
			}
		}

		#endregion

		#region Public Properties

		public int Width
		{
			get { return (ViewState["Width"] == null) ? 0 : (int)ViewState["Width"]; }
			set { ViewState["Width"] = value; }
		}
		
		public int Height
		{
			get { return (ViewState["Height"] == null) ? 0 : (int)ViewState["Height"]; }
			set { ViewState["Height"] = value; }
		}

		public FileViewType ViewType
		{
			get { return (ViewState["ViewType"] == null) ? FileViewType.Post : (FileViewType)ViewState["ViewType"]; }
			set { ViewState["ViewType"] = value; }
		}

		#endregion

		#region Overrides Protected

		protected override void BindDefaultContent(System.Web.UI.Control control, System.Web.UI.IDataItemContainer dataItemContainer)
		{
			UserFile userFile = DataSource as UserFile;
			// AutomatedVisible is cleared, and nothing is added, when there is no user file, when
			// it has no underlying File, or when the viewer returns empty markup.
			if ( userFile == null || userFile.File == null)
			{
				AutomatedVisible = false;
				return;
			}

			string html = FileViewers.Render(userFile.File, ViewType, Width, Height);

			if (string.IsNullOrEmpty(html))
			{
				AutomatedVisible = false;
				return;
			}

			control.Controls.Add(new LiteralControl(html));
		}

		#endregion
	}
}
