/*
 * Offers the power-tool entry points for the command line, but only GetInfo does any work. It logs
 * in, allowing the SP, RS or SA role, and prints the power tools matching a given name. The other
 * operations and private helpers have empty bodies.
 */
using System;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.Client;
using Minonex.Lib.DataBase;

namespace Minonex.WinPro.CLI
{
    public class PowerToolObject : IObjectOperations
    {
        public PowerToolObject()
        {
        }
        
        public void Provision(EXMLNode root)
        {        
        }
        
        
        public void Destroy(EXMLNode root)
        {
        }
        
        public void UpdateItems(EXMLNode root)
        {                       
        }
        
        public void GetInfo(EXMLNode root)
        {
            string username = Operation.UserName;
	        string password = Operation.UserPass;
 	        LoginRole[] x	= {LoginRole.SPRole,LoginRole.RSRole,LoginRole.SARole};
            Minonex.Client.Backend.LogIn(username,password,x);
            LocalLog.Log("login done");	            
		    GetInfoPowerTool(root);		
        }
        public void Export(EXMLNode root)
        {
        }
            
        public void Import(EXMLNode root)
        {
        }
        private  void GetInfoPowerTool(EXMLNode root)
        {
            try
            {
                // A missing powertoolname property becomes an empty string before the engine
                // query, so the list call never receives null.
                string _PowerToolName = Operation.GetPropertyValue(root,"powertoolname");
                if(_PowerToolName==null)
                {
                    _PowerToolName="";
                }
                SearchObject soPowerTool=new SearchObject();
                soPowerTool.AddComparison("PowerToolName",_PowerToolName);                     
                PowertoolsData [] powertoolsDATA =Minonex.Client.Backend.ProvEngine.GetPowertoolsListForCLI(_PowerToolName);
                Console.WriteLine("*********Power Tool details**********");
                // Each tool is printed as one row: type ID, a tab, the name, two tabs, then the
                // version.
                for(int j=0;j<powertoolsDATA.Length;j++)
                {
                    Console.Write(powertoolsDATA[j].TypeID.ID);
                    Console.Write("\t");
                    Console.Write(powertoolsDATA[j].Name);
                    Console.Write("\t\t");
                    Console.Write(powertoolsDATA[j].Version);
                    Console.WriteLine();
                }
            }                 
            catch(Exception)
            {
                // Any exception is reported with this fixed message, written without a trailing
                // newline, and is not rethrown, so GetInfo returns normally.
                Console.Write("Error in retrieving Power Tool details");                            
            }
        }
        
        private void CreatePowerTool(EXMLNode root)
        {            
        }
        private void DeletePowerTool(EXMLNode root)
        {            
        }        
        private void UpdatePowerTool(EXMLNode root)
        {         
        }
        
    } //class
}//namespace
