using CommunityServer.Components;
using Valbeto.DynamicConfiguration.Components;
using CommunityServer.Controls;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web;

namespace CommunityServer.Controls
{
	/// <summary>
	/// An Action Control that issues a redirect to Message.aspx with the <see cref="MessageType"/> as the constructor parameter
	/// </summary>
	public class GoToMessageAction : ActionBase
	{
		/// <summary>
		/// Gets/sets the <see cref="CSExceptionType"/> to navigate to
		/// </summary>
		/// <example>
		/// <para> A conditional action to ensure public user gets redirected to the message page when trying to access the new post page.
		/// If registered user, he is redirected to the validated new post page</para>
		/// <code>
		/// <![CDATA[
		/// <cs:If ComparisonProperty1="[U]" ComparisonProperty2="Public" ComparisonExpressionType="Group" Operator="Equal" runat="server" id="IfIsPublic">
		///	  <Actions>
		///     <cs:GoToMessageAction MessageType="AccessDenied" runat="server" id="GoToReplyErrorMessage" />
		///   </Actions>
		/// </cs:If>
		/// 
		/// <cs:If ComparisonProperty1="[CurrentUser]" ComparisonProperty2="[CurrentPostAuthor]" ComparisonExpressionType="Core" Operator="NotEqual" runat="server" id="If1">
		///   <Actions>
		///     <cs:GoToMessageAction MessageType="AccessDenied" runat="server" id="GoToEditPostErrorMessage" />
		///   </Actions>
		/// </cs:If>
		/// ]]>
		/// </code>
		/// </example>
		public CSExceptionType MessageType
		{
			// Stored in ViewState so it survives postback; unset reads as NotSpecified.
			get { return (CSExceptionType)(ViewState["MessageType"] ?? CSExceptionType.NotSpecified); }
			set { ViewState["MessageType"] = value; }
		}


		/// <summary>
		/// Executes the action
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="parameter">The parameter.</param>
		public override void Execute(Control sender, object parameter)
		{
			// The message URL is built from MessageType alone; sender and parameter do not affect
			// it.
			CSControlUtility.Instance().LeaveSecureConnection(Globals.GetSiteUrls().Message(MessageType),Context);
		}

	}
}
