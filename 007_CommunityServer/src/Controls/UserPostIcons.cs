using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using System.Collections;
using System.IO;

namespace CommunityServer.Controls
{
	/// <summary>
	/// This control shows the post icon for the given user based on their rank, if any.
	/// </summary>
	public class UserPostIcons : WrappedContentBase
	{
		private User _user;

		/// <summary>
		/// Executed when there is no content template specified for this instance of the server control.
		/// </summary>
		/// <param name="control">The control that will normally contain the content template, which is not the default case.</param>
    /// <param name="dataItemContainer">A IDataItemContainer</param>
		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
			User u = this.DataSource as User;
			// Anonymous users and unresolved users hide the whole control rather than show the
			// "not ranked" icon.
			if ((u == null) || (u.IsAnonymous))
			{
				this.AutomatedVisible = false;
				return;
			}

			// The skin path is fixed into the format now, leaving {0} for the tooltip or alt text
			// and {1} for the icon name.
			string imgHtml = "<img title=\"{0}\" alt=\"{0}\" src=\"" + Globals.GetSkinPath() + "/images/rankicons/{1}.gif\" />";
			bool anyIcons = false;
			CSContext context = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
			// Only the first element of PostRank is read. Values 1, 2, 4 … 128 map to the tiers
			// from top 10 to top 500, and any other value, 0 included, shows rank0.
			switch (u.PostRank[0])
			{
				case 1:
					control.Controls.Add(new LiteralControl(string.Format(imgHtml, ResourceManager.GetString("User_PostIcons_Top10"), "rankTop10")));
					anyIcons = true;
					break;
				case 2:
					control.Controls.Add(new LiteralControl(string.Format(imgHtml, ResourceManager.GetString("User_PostIcons_Top25"), "rankTop25")));
					anyIcons = true;
					break;
				case 4:
					control.Controls.Add(new LiteralControl(string.Format(imgHtml, ResourceManager.GetString("User_PostIcons_Top50"), "rankTop50")));
					anyIcons = true;
					break;
				case 8:
					control.Controls.Add(new LiteralControl(string.Format(imgHtml, ResourceManager.GetString("User_PostIcons_Top75"), "rankTop75")));
					anyIcons = true;
					break;
				case 16:
					control.Controls.Add(new LiteralControl(string.Format(imgHtml, ResourceManager.GetString("User_PostIcons_Top100"), "rankTop100")));
					anyIcons = true;
					break;
				case 32:
					control.Controls.Add(new LiteralControl(string.Format(imgHtml, ResourceManager.GetString("User_PostIcons_Top150"), "rankTop150")));
					anyIcons = true;
					break;
				case 64:
					control.Controls.Add(new LiteralControl(string.Format(imgHtml, ResourceManager.GetString("User_PostIcons_Top200"), "rankTop200")));
					anyIcons = true;
					break;
				case 128:
					control.Controls.Add(new LiteralControl(string.Format(imgHtml, ResourceManager.GetString("User_PostIcons_Top500"), "rankTop500")));
					anyIcons = true;
					break;
				default:
				{
					control.Controls.Add(new LiteralControl(string.Format(imgHtml, ResourceManager.GetString("User_PostIcons_NotRanked"), "rank0")));
					anyIcons = true;
					break;
				}
			}
			// Every branch of the switch sets anyIcons, so as written this check never hides the
			// control.
			if (!anyIcons)
			{
				this.AutomatedVisible = false;
				return;
			}
		}

		private bool FileExists(string filename)
		{
			string cacheName = "fileExistsLookupTable";
			// The lookup table is kept in the shared cache across requests, so a file's result
			// stays as first seen until the cache entry is dropped.
			Hashtable exists = CSCache.Get(cacheName) as Hashtable;
			if (exists == null)
			{
				exists = new Hashtable();
				CSCache.Max(cacheName, exists);
			}
			if (!exists.ContainsKey(filename))
				exists[filename] = File.Exists(filename);
			return (bool) exists[filename];
		}


		/// <summary>
		/// Gets or sets the DataSource - which at runtime is either the accessing <see cref="User"/>
		/// or the current <see cref="User"/> of the page.
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_user == null)
				{
					if (UseAccessingUser)
						_user = CSControlUtility.Instance().GetCurrentCSContext(this.Page).User;
					else
						_user = CSControlUtility.Instance().GetCurrentUser(this);
				}
				return _user;
			}

			set
			{
				if (value is User)
					_user = value as User;
				else
					throw new InvalidCastException("DataSource must be a valid User object");
			}
		}

		/// <summary>
		/// Gets or sets if the icons should be shown for the <see cref="CSContext.User"/> rather than the current user of the page.
		/// </summary>
		public bool UseAccessingUser
		{
			get
			{
				object o = this.ViewState["UseAccessingUser"];
				return (o != null && (bool) o);
			}
			set { this.ViewState["UseAccessingUser"] = value; }
		}
	}
}
