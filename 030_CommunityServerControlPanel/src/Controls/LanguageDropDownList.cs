/*
 * Fills a drop-down, when it is constructed, with one item per supported language. Each item takes
 * its text from the collection's value and its item value from the language-code key, in the order
 * the keys are enumerated.
 */
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;

namespace CommunityServer.ControlPanel.Controls
{
	/// <summary>
	/// UI control for listing all supported languages.
	/// </summary>
	public class LanguageDropDownList : System.Web.UI.WebControls.DropDownList
	{
		public LanguageDropDownList() : base()
		{
			NameValueCollection languageInfo =  ResourceManager.GetSupportedLanguages();

			foreach(string languageCode in languageInfo.Keys)
			{
				this.Items.Add(new ListItem(languageInfo[languageCode], languageCode));
			}
		}
	}
}
