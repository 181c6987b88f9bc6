namespace CommunityServer.Controls
{
	/// <summary>
	/// CSThemePage combines the functionality of CSTemplatesPage and CSPage.
	/// Use this base class for any pages that should use templates.
	/// </summary>
	public class CSThemePage : CSThemePageBase
	{
        /// <summary>
        /// This page type supplies no thread query; any caller of this method gets an exception.
        /// </summary>
        public override CommunityServer.Components.ThreadQuery GetCurrentThreadQuery()
        {
            throw new System.Exception("The method or operation is not implemented.");
        }


	}
}
