using System.Web.UI;

namespace Valbeto.Glow
{
    /// <summary>
    /// The Glow controls' face of the shared web control helpers (Valbeto.Web.UI.WebControlUtils).
    /// </summary>
    public static class WebControlUtils
    {
        /// <summary>Escapes text for use inside a quoted JavaScript string.</summary>
        public static string EncodeForJavaScript(string text)
        {
            return Valbeto.Web.UI.WebControlUtils.EncodeForJavaScript(text);
        }

        public static string GetStringFromViewState(StateBag stateBag, string key, string defaultValue)
        {
            return Valbeto.Web.UI.WebControlUtils.GetStringFromViewState(stateBag, key, defaultValue);
        }

        /// <summary>
        /// The control with the given ID among c and its children, else among the controls of c's
        /// naming containers going up.
        /// </summary>
        public static Control FindControl(Control c, string id)
        {
            return Valbeto.Web.UI.WebControlUtils.FindControl(c, id);
        }
    }
}
