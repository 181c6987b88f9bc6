/*
 * Method-only attribute that carries a client-side name and a flag for sending control values with
 * a callback. The flag starts true unless set otherwise, and the name starts null.
 */
using System;
using System.Web;
using System.Web.SessionState;
using CommunityServer;
using CommunityServer.Components;

namespace CommunityServer.Components
{
	[AttributeUsage(AttributeTargets.Method)]
	public class AjaxMethodAttribute : Attribute
	{
		private string _clientSideName ;

		public string	ClientSideName
		{
			get { return _clientSideName; }
			set { _clientSideName = value; }
		}

		private bool _includeControlValuesWithCallBack ;

		public bool		IncludeControlValuesWithCallBack
		{
			get { return _includeControlValuesWithCallBack; }
			set { _includeControlValuesWithCallBack = value; }
		}
		/// <summary>
		/// Defaults to true if not specified.
		/// </summary>
		public AjaxMethodAttribute()
		{
			_includeControlValuesWithCallBack = true ;
		}
	}
}
