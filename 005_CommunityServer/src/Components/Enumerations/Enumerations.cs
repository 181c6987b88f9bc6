/*
 * Defines audit action codes numbered from 1 and a two-way post order whose zero default is
 * OldToNew.
 */
namespace CommunityServer.Components.Enumerations
{
	public enum AuditAction
	{
		/// <summary>
		/// Starting at 1 leaves 0 unnamed, so default(AuditAction) matches no member.
		/// </summary>
		ApprovePost = 1,
		EditPost,
		MovePost,
		DeletePost,
		LockPost,
		UnlockPost,
		MergePost,
		SplitPost,
		EditUser,
		UnmoderateUser,
		ModerateUser,
		BanUser,
		UnbanUser,
		ResetPassword,
		ChangePassword,
		PostIsAnnouncement,
        PostIsNotAnnouncement,
        UnApprovePost
	}

    public enum PostSortBy
    {
        OldToNew = 0,
        NewToOld
    }
}
