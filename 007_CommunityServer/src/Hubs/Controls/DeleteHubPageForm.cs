using CommunityServer.Components;
using Valbeto.DynamicConfiguration.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace CommunityServer.Hubs.Controls
{
	/// <summary>
	/// Renders a form that is designed to delete a <see cref="HubPage"/>.
	/// Must be hierarchically placed inside of a destination to which to direct the user upon successful deletion.
	/// </summary>
	/// <example>
	/// <para> Here is an example of a delete form that contains HTML and HubPageData controls for 
	/// confirming the desire for a user to delete a hub page</para>
	/// <code>
	/// <![CDATA[
	///<cs:DeleteHubPageForm runat="server">
	///   <cs:HtmlControl runat="server">
	///       <div >
	///        
	///         <Controls>
	///           <cs:HubPageData runat="server" id="HubPageData2"/>
	///         </Controls>
	///          <br /><br /><SPAN>{NoteToUserLabel}</SPAN>
	///          <strong>{WarningLabel}</strong><br /><br />
	///          <div style="text-align:center">
	///            <cs:ButtonRow runat="server">
	///              <Buttons>
	///                <cs:LinkButton ID="deleteHubPageButton" runat="server" Text="{DeleteLabel}"  />
	///                <cs:LinkButton ID="cancelButton" runat="server" Text="{CancelLabel}" CausesValidation="False"  />
	///              </Buttons>
	///            </cs:ButtonRow>
	///            </div>
	///       </div>
	///     </cs:HtmlControl>
	///   <SuccessActions>
	///     <cs:GoToHubForumLocation runat="server" /> 
	///   </SuccessActions>
	/// </cs:DeleteHubPageForm>
	/// ]]>
	/// </code>
	/// </example>
	public class DeleteHubPageForm : WrappedFormBase
	{
		/// <summary>
		/// Set in AttachChildControls, which throws if no button is found, so DeleteButton_Click
		/// can use it without a null check.
		/// </summary>
		private IButton DeleteButton;

		/// <summary>
		/// Gets or sets the actions to take when the hub page is deleted successfully
		/// </summary>
		[
		    DefaultValue(null),
			Description("Defines the actions to take when the hub page is deleted successfully"),
			PersistenceMode(PersistenceMode.InnerProperty),
			System.ComponentModel.Browsable(false)
		]
		public virtual Actions SuccessActions
		{
			get { return this._successActions; }
			set
			{
				// The previous actions are taken out of the control tree before the new ones are
				// added.
				if(this._successActions != null)
					Controls.Remove(this._successActions);
				this._successActions = value;
				if(this._successActions != null)
					Controls.Add(this._successActions);
			}
		}
		private Actions _successActions;

		/// <summary>
		/// Gets and sets the ID of the button that performs the desired action
		/// </summary>
		public string DeleteButtonId
		{
			get { return (ViewState["DeleteButtonId"] as string) ?? string.Empty; }
			set { ViewState["DeleteButtonId"] = value; }
		}

		private HubPage _hubPage = null;
		/// <summary>
		/// Gets or sets the data source for this control.  Supported data type is
		/// <see cref="HubPage"/>
		/// </summary>
		public override object DataSource 
		{ 
			get 
			{ 
				if(_hubPage == null)
				{
					// Without an assigned page, the current hub page is looked up and cached.
					_hubPage = HubControlUtility.Instance().GetCurrentHubPage(this);
				} 
				return _hubPage;
			} 
			set
			{
				// Null and any non-HubPage value are rejected.
				if(value is HubPage)
				{
					_hubPage = (HubPage)value;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid HubPage object");
				}
			}
		}

		/// <summary>
		/// Adds the property controls.
		/// </summary>
		protected override void AddPropertyControls()
		{
			if(SuccessActions != null)
				Controls.Add(SuccessActions);
			base.AddPropertyControls();
		}
		
		/// <summary>
		/// Find the delete button
		/// </summary>
		protected override void AttachChildControls()
		{
			// DeleteButtonId defaults to empty; a missing or wrong ID throws, so the form cannot
			// work without its delete button.
			DeleteButton = HubControlUtility.Instance().FindButtonControl(this,DeleteButtonId);
			if (DeleteButton == null)
				throw new InvalidOperationException("DeleteButtonId must be a valid IButton control to render a DeleteHubPageForm");
			DeleteButton.Click += new EventHandler(DeleteButton_Click);
		}
       
		/// <summary>
		/// Binds the data for the control
		/// </summary>
		public override void DataBind() 
		{
			base.DataBind();
			HubPage hubPage = DataSource as HubPage;
			if(hubPage != null)
			{
				// Hidden when the page's section is not a Hub or the user lacks Post_Delete on it;
				// with no page, visibility is left unchanged.
				Hub hub = hubPage.Section as Hub;
				if(hub == null || !Permissions.ValidatePermissions(hub,Permission.Post_Delete,HubControlUtility.Instance().GetCurrentCSContext(Page).User, hubPage))
					AutomatedVisible = false;
			}
		}

		private void DeleteButton_Click(object sender, EventArgs e)
		{
			HubPage hubPage = DataSource as HubPage;

			if (hubPage == null) return;

			// Form validation and, if the button validates, page validation must both pass before
			// anything is deleted.
			if (!IsValid() || (DeleteButton.CausesValidation && !Page.IsValid)) return;

			HubPages.Delete(hubPage);
			// Success actions run only after Delete returns, and receive the deleted page as their
			// parameter.
			if (SuccessActions != null)
				SuccessActions.Execute(this, hubPage);
			
		}

	}
}
