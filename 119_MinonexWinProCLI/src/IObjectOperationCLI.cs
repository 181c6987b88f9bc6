/*
 * Lists the object kinds the command-line tool can act on and the six operations every handler
 * class implements, each taking the root node of the parsed XML request.
 */
using Minonex.Lib.WVH;

namespace Minonex.WinPro.CLI 
{
	public enum ObjectType
	{
		Unknown=0,
		OrganizationObject=1,
		ResObject,
		UserObject,
		TemplateObject,
		UserTemplateObject,
		LicenseObject,
		MSSQLDatabase,
		SetconfigObject,
		DatabaseToolObject,
		SuspendOrgObject,
		SuspendResObject,
		SkinObject,
		PowerToolObject
	}											

	public interface IObjectOperations
	{		
		void Provision(EXMLNode root);		
		void Destroy(EXMLNode root);		
		void UpdateItems(EXMLNode root);		
		void GetInfo(EXMLNode root);										
		void Export(EXMLNode root);			
		void Import(EXMLNode root);			
	}
}
