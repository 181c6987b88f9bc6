namespace Minonex.CP.useradmin
{
	using Minonex.CP.Lib.Pages;

	/// <summary>The pages of a site user's own level.</summary>
	public abstract class UserAdminPage : NavBaseForm
	{
	}
}
