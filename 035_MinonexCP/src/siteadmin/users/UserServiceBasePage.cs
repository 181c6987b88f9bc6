/*
 * Adds a selected service to the user page. After the user is resolved, ReadQueryString settles
 * the service ID and stores it in login-level data with the service's translated display name.
 * VirtualServiceUserInfo finds the user's service entry with that ID, and VirtualServiceInfo finds
 * the site's matching service entry. Both are cached after the first lookup and throw
 * InternalErrorException when nothing matches.
 */
using System;
using Minonex.CP.Lib;
using Minonex.WVH;

namespace Minonex.CP.siteadmin.users
{
	public class UserServiceBasePage : UserPage
	{
		private VirtualServiceUserInfo _virtualServiceUserInfo;
		private VirtualServiceInfo _virtualServiceInfo;
		private int _serviceID = -1;

		protected int ServiceID
		{
			get { return _serviceID; }
		}

		protected override void OnInit(EventArgs e)
		{
			// The base OnInit runs first because ReadQueryString reads UserInfo, which depends on
			// the user ID set there.
			base.OnInit(e);
			ReadQueryString();
		}

		public override void RenderForm()
		{
			try
			{
				RenderCanvas();
			}
			catch (Exception ex)
			{
				SetErrorMessage(ex);
			}
		}

		protected virtual void ReadQueryString()
		{
			if (!Globals.HasServices)
			{
				// When HasServices is false, each of the user's services overwrites the ID in
				// turn, so the last one listed wins.
				foreach (ComponentBundle service in UserInfo.Services)
				{
					_serviceID = ((Key)service.ServiceID).ID;
					Globals.LoginLevelData["serviceID"] = ((Key)service.ServiceID).ID;
				}
			}

			string serviceIDParam = Request.QueryString["serviceID"];
			// A serviceID query value overrides the ID above; a non-integer value is rethrown as
			// InternalErrorException carrying the raw text.
			if (serviceIDParam != null)
			{
				try
				{
					_serviceID = int.Parse(serviceIDParam);
					Globals.LoginLevelData["serviceID"] = ServiceID;
				}
				catch (Exception ex)
				{
					throw new InternalErrorException(String.Format(_("MSGID_1091"), serviceIDParam), ex);
				}
			}

			// The final ID is always read back from login-level data, so without a query value the
			// one stored on an earlier request is reused.
			_serviceID = (int)Globals.LoginLevelData["serviceID"];
			Globals.LoginLevelData["UserServiceName"] = _(((GenericServiceData)VirtualServiceUserInfo.User).ServiceDisplayName);
		}

		protected VirtualServiceUserInfo VirtualServiceUserInfo
		{
			get
			{
				if (_virtualServiceUserInfo != null)
				{
					return _virtualServiceUserInfo;
				}

				foreach (VirtualServiceUserInfo info in UserInfo.Services)
				{
					if (ServiceID == ((Key)info.User.ServiceID).ID)
					{
						_virtualServiceUserInfo = info;
						return _virtualServiceUserInfo;
					}
				}

				throw new InternalErrorException(String.Format(_("MSGID_765"), ServiceID));
			}
		}

		protected VirtualServiceInfo VirtualServiceInfo
		{
			get
			{
				if (_virtualServiceInfo != null)
				{
					return _virtualServiceInfo;
				}

				int serviceID = ((Key)VirtualServiceUserInfo.User.ServiceID).ID;

				foreach (VirtualServiceInfo info in SiteInfo.Services)
				{
					if (((Key)((ComponentBundle)info).ServiceID).ID == serviceID)
					{
						_virtualServiceInfo = info;
						return _virtualServiceInfo;
					}
				}

				throw new InternalErrorException(String.Format(_("MSGID_765"), ServiceID));
			}
		}
	}
}
