/*
 * Values a menu control can use to lay items out left-to-right or top-to-bottom.
 */
namespace Valbeto.Web.UI {
	public enum MenuDirection {
		LeftRight,
		UpDown
	}
}
