/*
 * Adds, edits, deletes and lists database tool records through Backend.ProvEngine, driven by
 * property elements in the parsed request XML. The four working entry points each log in with the
 * user name and password stored in Operation and then pass the same root node to one private
 * worker. Workers read their values with Operation.GetPropertyValue, accept only the two tool
 * types named in the checks, and refuse to change records whose SystemGenerated flag is 1.
 * Failures inside a worker are printed to the console and do not propagate to the caller.
 */
using System;
using System.Web.Services;


using Minonex.Client;
using Minonex.WVH;
using Minonex.Lib.WVH;
using Minonex.Lib.DataBase;
using Minonex.WinPro.CLI;
using Minonex.Utils.Net;

namespace Minonex.WinPro.CLI{
	public class DatabaseToolObject : IObjectOperations{
		public DatabaseToolObject(){
    	}

		public void Provision(EXMLNode root){
			LocalLog.Log("Inside Add Database Tool");
			// Adding, deleting and editing ask only for the AD role; the listing path below also
			// passes RD.
			MinonexLogin(new LoginRole[] {LoginRole.AD});
			LocalLog.Log("login done");
			CreateDatabaseTool(root);
		}

		public void Destroy(EXMLNode root){
			LocalLog.Log("Inside Delete Database Tool");
			MinonexLogin(new LoginRole[] {LoginRole.AD});
			LocalLog.Log("login done");
			DeleteDatabaseTool(root);
		}

		public void UpdateItems(EXMLNode root){
			LocalLog.Log("Inside Update Database Tool");
			MinonexLogin(new LoginRole[] {LoginRole.AD});
			LocalLog.Log("login done");
			UpdateDatabaseTool(root);
    	}

		public void GetInfo(EXMLNode root){
			LocalLog.Log("Inside GetInfo Database Tool");
			// The read-only listing passes RD as well as AD, unlike the add, edit and delete
			// paths.
			MinonexLogin(new LoginRole[] {LoginRole.AD,LoginRole.RD});
			LocalLog.Log("login done");
			GetInfoDatabaseTool(root);
		}

		/// <summary>
		/// Export and Import do nothing for database tools.
		/// </summary>
		public void Export(EXMLNode root){
		}

		public void Import(EXMLNode root){
		}

		private void MinonexLogin(LoginRole[] RequiredRoles)
		{
			Backend.LogIn(Operation.UserName,Operation.UserPass,RequiredRoles);
		}
		private void CreateDatabaseTool(EXMLNode root)
		{
			try
			{
				string toolname = Operation.GetPropertyValue(root,"toolname");
				string tooltype = Operation.GetPropertyValue(root,"tooltype");
				string target = Operation.GetPropertyValue(root,"target");
				string helptarget = Operation.GetPropertyValue(root,"helptarget");
				// The comparison is exact and case-sensitive. A missing tooltype property gives
				// null, which fails both tests and is rejected here.
				if(tooltype != "Microsoft SQL Server 2005" && 
                    tooltype != "MySQL")
				{
					throw new Exception("tooltype must be one of the following: \"Microsoft SQL Server 2005\" or \"MySQL\"");
				}
				DatabaseToolsData newTool = new DatabaseToolsData();
				newTool.ToolName = toolname;
				newTool.ToolType = tooltype;
				newTool.Target = target;
				newTool.Helptarget = helptarget;
				// New tools are always marked 0, so the delete and edit guards below will let them
				// be changed later.
				newTool.SystemGenerated = 0;
				// The "add" mode string selects creation in the same backend call that
				// UpdateDatabaseTool makes with "edit".
				Backend.ProvEngine.EditDatabaseTool(newTool, "add");
			}
			catch(Exception e){
				Console.WriteLine("Could not add tool." + e.Message);
			}
		}

		private void DeleteDatabaseTool(EXMLNode root)
		{
			try
			{
				string toolname = Operation.GetPropertyValue(root,"toolname");
				SearchObject sc = new SearchObject();
				sc.AddComparison("ToolName",toolname);  
				// The lookup is by ToolName. If several records share the name, only the first one
				// returned is acted on.
				DatabaseToolsData[] existTool = Backend.ProvEngine.GetDBToolsListForCLI("",sc);
				if((existTool != null) && (existTool.Length>0))
				{
					// A flag of 1 marks a built-in tool, which is reported and left in place.
					if(existTool[0].SystemGenerated==1)
					{
						Console.WriteLine("Cannot delete system generated tools.");
					}
					else
					{
						// Deletion is by the record's numeric ID, passed as a string.
						Backend.ProvEngine.DeleteDatabaseTool(existTool[0].ID.ID.ToString());
					}
				}
				else
				{
					Console.WriteLine("Specified tool does not exist.");
				}
			}
			catch(Exception e){
				Console.WriteLine("Could not delete tool." + e.Message);
			}
		}

		private void UpdateDatabaseTool(EXMLNode root)
		{
			try
			{
				string toolname = Operation.GetPropertyValue(root,"toolname");
				string tooltype = Operation.GetPropertyValue(root,"tooltype");
				string target = Operation.GetPropertyValue(root,"target");
				string helptarget = Operation.GetPropertyValue(root,"helptarget");
				SearchObject sc = new SearchObject();
				sc.AddComparison("ToolName",toolname);  
				DatabaseToolsData[] existTool = Backend.ProvEngine.GetDBToolsListForCLI("",sc);
				if(tooltype != "Microsoft SQL Server 2005" && 
					tooltype != "MySQL")
				{
					throw new Exception("tooltype must be one of the following: \"Microsoft SQL Server 2005\" or \"MySQL\"");
				}
				if((existTool != null) && (existTool.Length>0))
				{
					if(existTool[0].SystemGenerated==1)
					{
						Console.WriteLine("Cannot edit system generated tools.");
					}
					else
					{
						// The name used to find the record is written back unchanged, so this path
						// cannot rename a tool; only type, target and help target change.
						existTool[0].ToolName = toolname;
						existTool[0].ToolType = tooltype;
						existTool[0].Target = target;
						existTool[0].Helptarget = helptarget;
						// Reset to 0 here, although the guard above has already ruled out 1.
						existTool[0].SystemGenerated = 0;
						Backend.ProvEngine.EditDatabaseTool(existTool[0], "edit");
					}
				}
				else{
					Console.WriteLine("Specified tool does not exist.");
				}
			}
			catch(Exception e){
				Console.WriteLine("Could not Edit tool." + e.Message);
			}
		}

		private void GetInfoDatabaseTool(EXMLNode root)
		{
			try
			{
				string tooltype = Operation.GetPropertyValue(root,"tooltype");
				// Unlike create and edit, an empty tooltype is allowed here and means no filter. A
				// missing property yields null, which is neither empty nor a listed type, so it is
				// rejected.
				if(tooltype != "Microsoft SQL Server 2005" && tooltype != "MySQL" &&
					tooltype != "")
				{
					throw new Exception("tooltype must be one of the following: \"Microsoft SQL Server 2005\" or \"MySQL\" or blank[return all tools]");
				}
				DatabaseToolsData[] retTools;

				if(tooltype == "")
				{
					// Passes a null search object instead of a ToolType filter.
					retTools = Backend.ProvEngine.GetDBToolsListForCLI("",null);
				}
				else
				{
					SearchObject sc = new SearchObject();
					sc.AddComparison("ToolType",tooltype);  
					retTools = Backend.ProvEngine.GetDBToolsListForCLI("",sc);
				}

				Console.WriteLine("Database Tools List");
				Console.WriteLine("-------------------");
				Console.WriteLine("");
				// Each tool prints as five lines and then two blank lines, for example [Tool
				// ID=7], [ToolName=x], ToolType=MySQL, Target=..., HelpTarget=....
				foreach(DatabaseToolsData returnTool in retTools)
				{
					Console.WriteLine("[Tool ID=" + returnTool.ID.ID.ToString() + "]");
					Console.WriteLine("[ToolName=" + returnTool.ToolName + "]");
					Console.WriteLine("ToolType=" + returnTool.ToolType);
					Console.WriteLine("Target=" + returnTool.Target);
					Console.WriteLine("HelpTarget=" + returnTool.Helptarget);
					Console.WriteLine("");
					Console.WriteLine("");
				}
			}
			catch(Exception e)
			{
				Console.WriteLine("Could not retrieve database tools information." + e.Message);
			}
		}
	}
}
