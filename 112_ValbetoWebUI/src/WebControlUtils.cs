using System.Web.UI;
using System.Text;

namespace Valbeto.Web.UI
{
	public class WebControlUtils {
		private WebControlUtils() {
		}

		/// <summary>
		/// Encodes escaped JavaScript string special characters and delimiters.
		/// </summary>
		/// <param name="text">Text to be String Encoded</param>
		/// <returns>A string that has been encoded.</returns>
		public static string EncodeForJavaScript(string text){
			return text.Replace(@"\", @"\\").Replace(@"'", @"\'").Replace(@"""", @"\""").Replace(@"<", @"\<");
		}

		/// <summary>
		/// Gets the String Value for a given key from a ViewState Collection.
		/// </summary>
		/// <param name="stateBag">The stateBag.</param>
		/// <param name="key">The key.</param>
		/// <param name="defaultValue">The defaultValue.</param>
		/// <returns>The string Value from a ViewState Collection.</returns>
		public static string GetStringFromViewState(StateBag stateBag, string key, string defaultValue){
			string val = stateBag[key] as string;
			if (val == null){
				return defaultValue;
			} else {
				return val;
			}
		}

		/// <summary>
		/// Gets the integer Value for a given key from a ViewState Collection.
		/// </summary>
		/// <param name="stateBag">The stateBag.</param>
		/// <param name="key">The key.</param>
		/// <param name="defaultValue">The defaultValue.</param>
		/// <returns>The int Value from a ViewState Collection.</returns>
		public static int GetIntFromViewState(StateBag stateBag, string key, int defaultValue){
			object val = stateBag[key];
			if (val == null){
				return defaultValue;
			} else {
				return (int)val;
			}
		}

		/// <summary>
		/// Gets the boolean Value for a given key from a ViewState Collection.
		/// </summary>
		/// <param name="stateBag">The stateBag.</param>
		/// <param name="key">The key.</param>
		/// <param name="defaultValue">The defaultValue.</param>
		/// <returns>The boolean Value from a ViewState Collection.</returns>
		public static bool GetBoolFromViewState(StateBag stateBag, string key, bool defaultValue){
			object val = stateBag[key];
			if (val == null){
				return defaultValue;
			} else {
				return (bool)val;
			}
		}

		internal static string StringCollectionToJsArray(string cssClasses){
			StringBuilder sb = new StringBuilder();
			sb.Append("[");

			bool first = true;
			foreach(string cssClass in cssClasses.Split(',')){
				if (! first){
					sb.Append(",");
				} else {
					first = false;
				}

				sb.Append("'");
				sb.Append(WebControlUtils.EncodeForJavaScript(cssClass));
				sb.Append("'");
			}

			sb.Append("]");
			return sb.ToString();
		}
		
		internal static Control FindControl(Control c, string id){
			Control found = FindControlChildren(c,id);
			if (found == null) found = FindControlNaming(c,id);
			return found;
		}

		internal static Control FindControlChildren(Control f, string id){
			if (f.ID == id)
				return f;
			else {
				foreach(Control c in f.Controls){
					Control found = FindControlChildren(c, id);
					if (found != null) return found;
				}
				return null;
			}
		}
		
		internal static Control FindControlNaming(Control f, string id){
			while (f != null){
				foreach(Control c in f.Controls){
					if (c.ID == id)
						return c;
				}
				f = f.NamingContainer;
			}
			return null;
		}
	}
}
