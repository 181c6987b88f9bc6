/*
 * LinkButton that keeps a virtual service component key, a component-user key and a URL in
 * ViewState, so the values survive postbacks with the control.
 */
using System;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Minonex.CP.siteadmin.users {
	internal class VSCULinkButton : LinkButton 
	{
		public Minonex.WVH.VirtualServiceComponentKey VSCKey 
		{
			get {
				return (Minonex.WVH.VirtualServiceComponentKey)ViewState[ "VirtualServiceComponentKey" ];
			}
			set {
				ViewState[ "VirtualServiceComponentKey" ] = value;
			}
		}

		public Minonex.WVH.VirtualServiceComponentUserKey VSCUKey 
		{
			get {
				return (Minonex.WVH.VirtualServiceComponentUserKey)ViewState[ "VirtualServiceComponentUserKey" ];
			}
			set {
				ViewState[ "VirtualServiceComponentUserKey" ] = value;
			}
		}

		public String Url
		{
			get {
				// Returns null until Url is set.
				return (String)ViewState[ "Url" ];
			}
			set {
				ViewState[ "Url" ] = value;
			}
		}
	}
}
