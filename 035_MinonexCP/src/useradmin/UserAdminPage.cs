namespace Minonex.CP.useradmin
{
	using Minonex.CP.Lib.Pages;
	using Minonex.WVH;

	/// <summary>The pages of a site user's own level.</summary>
	public abstract class UserAdminPage : NavBaseForm
	{
		private UserInfo userInfo;

		/// <summary>The logged-in user with the services he was given, read once per page.</summary>
		public UserInfo UserInfo
		{
			get
			{
				if (userInfo == null)
					userInfo = ProvEngine.GetUserInfo(new UserKey(Login.user));
				return userInfo;
			}
		}
	}
}
