/*
 * Updates metabase properties of one virtual directory under the IIS site given by the PowerTool's
 * site index. Execute extends each appended property from its current value, then writes the set
 * table in one call.
 */
using System;
using MinonexBackendLib;
using System.Collections;
using Minonex.WVH;


namespace Minonex.Services.PowerTools
{
	public class SetDefaultProperties : BaseAction
	{
		private String virtualDirectoryPath;
		private Hashtable appendProperties;
		private Hashtable setProperties;

		public SetDefaultProperties(String virtualDirectoryPath, Hashtable appendProperties, Hashtable setProperties)
		{
			this.virtualDirectoryPath = virtualDirectoryPath;
			this.appendProperties = appendProperties;
			this.setProperties = setProperties;
		}

		public override void Execute(PowerTool pt)
		{

			try
			{
				MinonexServiceBackend os = new MinonexServiceBackend();


				if(appendProperties != null && appendProperties.Count >= 1)
				{
					IDictionaryEnumerator itr = appendProperties.GetEnumerator();

					while(itr.MoveNext())
					{
						// Each read asks for a single property, so every append entry costs one
						// read and one write.
						string[] property = {itr.Key.ToString()};


						Hashtable ht = os.GetMetaProperties("IIS://Localhost/w3svc/"+ pt.siteIndex + "/ROOT/" + virtualDirectoryPath,property);

						// Values are joined as strings: "index.htm" plus ",default.htm" becomes
						// "index.htm,default.htm". If the returned table lacks the key, ToString
						// throws.
						string tem = ht[itr.Key].ToString();
						tem += itr.Value.ToString();

						ht[itr.Key] = tem;
						
						os.SetMetaProperties("IIS://Localhost/w3svc/" + pt.siteIndex + "/ROOT/" + virtualDirectoryPath, ht);
					}
				}	


				// Runs after the appends, so a key in both tables is written from the set table
				// last.
				if(setProperties != null && setProperties.Count >= 1)
				{
					os.SetMetaProperties("IIS://Localhost/w3svc/" + pt.siteIndex + "/ROOT/" + virtualDirectoryPath, setProperties);
				}

			}
			catch(Exception ex)
			{
				throw ex;
			}
		}
	}


}
