/*
 * Compiles a power tool's script source in memory and builds the script object from the result. A
 * caller passes source text and either a language or its own CodeDomProvider, and gets back
 * CompilerResults. The compiled assembly then goes to CreateInstance, which constructs a type
 * implementing IDAPIInterface using the given arguments. PTManager runs this sequence for each
 * tool operation.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Reflection;

using Microsoft.CSharp;
using Microsoft.VisualBasic;

namespace Minonex.Services.PowerTools
{
	public class DAPICompiler
	{
		public enum Languages
		{
			VB,
			CSharp
		}

		/// <summary>
		/// Compile a chosen language 
		/// </summary>
		static public CompilerResults CompileScript(string Source, Languages Language)
		{
			// Create the code provider based on our requested code type
			CodeDomProvider Provider = null;

			switch (Language)
			{
				case Languages.VB:
					Provider = new VBCodeProvider();
					break;
		
				case Languages.CSharp:
					Provider = new CSharpCodeProvider();
					break;
			}
		
			return CompileScript(Source, Provider);
		}

		/// <summary>
		/// Compile the script using a custom CodeDomProvider
		/// </summary>
		static public CompilerResults CompileScript(string Source, CodeDomProvider Provider)
		{
			// Configure parameters
			CompilerParameters Params	= new CompilerParameters();
			Params.GenerateExecutable	= false;
			Params.GenerateInMemory		= true;
			Params.IncludeDebugInformation = false;

			// The three project assemblies are found by simple name among those already loaded in
			// the current AppDomain. Each must therefore be loaded before compiling, or
			// FindAssemblyPath throws. The two System libraries are given by file name only.
			Params.ReferencedAssemblies.Add(FindAssemblyPath("PowerToolsCommon"));
			Params.ReferencedAssemblies.Add(FindAssemblyPath("MinonexInterfaces"));
			Params.ReferencedAssemblies.Add(FindAssemblyPath("MinonexBackendLib"));
			Params.ReferencedAssemblies.Add("System.Data.dll");
			Params.ReferencedAssemblies.Add("System.dll");

		    // Compile in-memory using code provider
			return Provider.CompileAssemblyFromSource(Params, new[] { Source } );
		}

		static public IDAPIInterface CreateInstance(Assembly DLL, object[] args)
		{
			foreach (System.Type type in DLL.GetTypes())
			{
				if (type.GetInterface("IDAPIInterface", true) != null)
				{
					// The interface is matched by name, ignoring case, and the first such type in
					// GetTypes order wins. Activator then picks the constructor whose parameters
					// fit args, so a script class needs one constructor per argument shape its
					// callers pass. The method returns null when no type qualifies.
					return (IDAPIInterface) Activator.CreateInstance(type, args);
				}
			}

			return null;
		}

		static private string FindAssemblyPath(string assemblyName)
		{
			Assembly[] aList = AppDomain.CurrentDomain.GetAssemblies();
			foreach (Assembly a in aList)
			{
				if (a.GetName().Name == assemblyName)
				{
					return a.Location;
				}
			}

			throw new Exception(String.Format("Assembly {0} not found.", assemblyName));
		}
	}
}
