/*
 * Declares the exceptions raised for wrong command usage and for a request that lacks a required
 * property.
 */
using System;

namespace Minonex.WinPro.CLI
{	
	#region Usage Exceptions
	public class UsageException:ApplicationException
	{}
	#endregion
	#region Missing Property Exceptions
	public class MissingPropertyException:ApplicationException
	{
		public MissingPropertyException():base()
		{}

		public MissingPropertyException(string propertyname):base()
		{}
	}
	#endregion
}
