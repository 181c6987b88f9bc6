/*
 * Caches default profile property values per key, building each value once from the ASP.NET
 * profile property definitions and then serving it from one shared dictionary.
 */
using System.Collections;
using System.Configuration;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.Web.Security;
using System.Web.Profile;
using CommunityServer.Components;


namespace CommunityServer.ASPNet20MemberRole {
	public class CSDefaultProfile : CommunityServer.Components.DefaultProfile {

		Dictionary<string, object> defaultValues;
		protected Dictionary<string,object> DefaultValues
		{
			get
			{
				if (defaultValues == null) 
				{ 
					// CompareExchange stores the new dictionary only if the field is still null,
					// so threads racing through this getter all end up using the same instance.
					System.Threading.Interlocked.CompareExchange(ref defaultValues,
						 new Dictionary<string,object>(),null);
				}
				return defaultValues;

			}
		}
		
		public override object GetPropertyValue(string propertyKey) {		
			lock(((ICollection)DefaultValues).SyncRoot)
			{
				if(!DefaultValues.ContainsKey(propertyKey))
				{
					SettingsPropertyValue property = new SettingsPropertyValue(ProfileBase.Properties[propertyKey]);
					object u = property.PropertyValue;
					DefaultValues.Add(propertyKey,u);	
					return u;
				}
				return DefaultValues[propertyKey];
			}	
		
		}
		
		public CSDefaultProfile() {
		}
	}
}
