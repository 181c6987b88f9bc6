/*
 * Lists permission operations: add, set or remove.
 */
namespace Minonex.Services.PowerTools
{
	public enum PermissionActionType
	{
		ADD,
		SET,
		REMOVE
	}
}
