/*
 * Lists the operation kinds: install, edit, remove, export and import.
 */
namespace Minonex.Services.PowerTools
{
	public enum ActionType
	{
		INSTALL,
		EDIT,
		REMOVE,
		EXPORT,
		IMPORT
	}
}
