/*
 * Removes a component named by the componentName query value. It asks the backend to remove it
 * and, if that reports success, rewrites the comma-separated componentList in the SCI config
 * without that name and saves it. The request always ends with a redirect to listComponents.aspx,
 * and RenderForm and Form_Action_Handler are empty, so this page never renders a form.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Security.Principal;
//requried for WVH
using Minonex;
using Minonex.CoreLib;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib;
using Minonex.Lib.WVH;
using Minonex.CP.Lib;
using Minonex.UI;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.Fliplist;
using admin;
using System.Text.RegularExpressions;
namespace Minonex.Services.w3svc 
{
	public class ComponentsRemove : W3SvcISPAdminPage
	{
		/// <summary>
		/// Holds the result of the backend removal call; both Page_Load and removeStandardComponent
		/// write it.
		/// </summary>
		public bool removeComponentStatus;
		public ComponentsRemove()
		{
			
		}
	
		#region - Listeners -
		private void Page_Load(object sender, System.EventArgs e)
		{
			
			string removeComponent = Request.QueryString["componentName"];
			removeComponentStatus = removeStandardComponent(removeComponent);
			if(removeComponentStatus == true)
			{
				string newStringList ="";
				// The list is split on commas only, so spaces around names stay part of each name.
				string [] stringSplit = Regex.Split(SCIBackend.Config.componentList,",");
				for(int i=0;i<stringSplit.Length;i++)
				{
					
					// Matching is exact and case-sensitive, and every entry equal to the name is
					// dropped.
					if (!(stringSplit[i].ToString().Equals(removeComponent)))
					{
						// The last entry gets no comma and the others get one. Dropping the last
						// entry leaves a trailing comma, which is trimmed below.
						if(i == stringSplit.Length -1)
						{
							newStringList = newStringList+stringSplit[i].ToString();
						}
						if(i>=0 && i<stringSplit.Length-1)
						{
							newStringList = newStringList+stringSplit[i].ToString()+",";
						}
					}
				}
				// Example: removing "c" from "a,b,c" builds "a," then "a,b,", skips "c", and
				// trimming gives "a,b".
				if(newStringList.EndsWith(","))
				{
					newStringList = newStringList.Remove(newStringList.Length-1,1);
				}
				SCIBackend.Config.componentList = newStringList.ToString();
				SCIBackend.SaveConfigChanges();
						
			}
			// This redirect runs whether or not the removal succeeded.
			Response.Redirect("listComponents.aspx");
			
		}
		#endregion

		#region - functionality methods -
		private bool removeStandardComponent(string removeComponent)
		{
			// Sets the field as well as returning the value, so Page_Load's assignment stores the
			// same result.
			removeComponentStatus = SCIBackend.removeStandardComponent(removeComponent);
			return removeComponentStatus;
		}
		#endregion

		private void Form_Action_Handler (object sender, CommandEventArgs e)
		{

		}

		public override void RenderForm()
		{

		}
		#region - Control Initializer -
		/// <summary>
		/// Overridden OnInit() method.
		/// </summary>
		/// <param name="e">A System.EventArgs that contains the event data.</param>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP .NET Web Forms Code-Behind Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify the contents of this method with the 
		/// code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.ID = "W3SVCAppPoolsConfigure";
			this.Load += new System.EventHandler (this.Page_Load);
		}
		#endregion
		
	}
}
