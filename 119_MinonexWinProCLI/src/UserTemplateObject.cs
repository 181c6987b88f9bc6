/*
 * Adds and deletes user templates (plans) through Backend.ProvEngine, logging in first with only
 * the CD role. Adding reads general fields from a generalinfo element and loads the site named by
 * its shortname. It then builds a UserPlanInfo whose per-service configs list the components that
 * the request enables and the site offers. Each enabled component's property elements are turned
 * into typed values by getnodehashtable. Deleting looks the template up by name and removes the
 * first exact match, and any failure while adding is rethrown as a bare Exception after its stack
 * trace is printed.
 */
using System;
using System.Collections;
using Minonex.Utils;
using Minonex.Lib.WVH;
using Minonex.Lib.DataBase;
using Minonex.WVH;
using Minonex.Client;
using Minonex.Log;
using Minonex.Utils.Net;

namespace Minonex.WinPro.CLI{
    public class UserTemplateObject : IObjectOperations{
    
		public UserTemplateObject(){
    	}

		public void Provision(EXMLNode root){
			LocalLog.Log("Inside Add user template");
						
			string user = Operation.UserName;
			string pass = Operation.UserPass;
			LoginRole[] RequiredRoles = new LoginRole[] {LoginRole.CD};
		            Backend.LogIn(user,pass,RequiredRoles);


			LocalLog.Log("login done");
			
			// "template created" is logged only if addtemplate returns without throwing.
			addtemplate(root);
			
			LocalLog.Log("template created");
			
		}

		public void Destroy(EXMLNode root){
			
			string user = Operation.UserName;
			string pass = Operation.UserPass;
			LoginRole[] RequiredRoles = new LoginRole[] {LoginRole.CD};
		            Backend.LogIn(user,pass,RequiredRoles);


			LocalLog.Log("login done");
			
			deletetemplate(root);
			
			LocalLog.Log("template deleted");
		}

		/// <summary>
		/// Update, GetInfo, Export and Import do nothing for user templates.
		/// </summary>
		public void UpdateItems(EXMLNode root){
    	}

		public void GetInfo(EXMLNode root){
			
    	}

		public void Export(EXMLNode root){
		}

		public void Import(EXMLNode root){
		}

		private void addtemplate(EXMLNode root){
    		
    		try{

    			EXMLNode child = root.GetElement("generalinfo");
				string t_name = Operation.GetPropertyValue(child,"name");
				string t_description = Operation.GetPropertyValue(child,"description");
				string t_enabled = Operation.GetPropertyValue(child,"enabled");
				string shortname = Operation.GetPropertyValue(child,"shortname");
				// The shortname identifies the site whose OUID, services and components the plan
				// is built from.
				SiteInfo siteInfo = Backend.ProvEngine.GetSiteInfo(new OUKey(shortname));        // Retrieve default site info
				UserPlanInfo planInfo = Activator.CreateInstance(typeof(UserPlanInfo)) as UserPlanInfo;
				planInfo.Plan.OUID = siteInfo.Site.OUID;                                 // Add the site OUID to the plan to be added
                planInfo.Plan.Name = t_name;
                planInfo.Plan.Description = t_description;
                // Convert.ToBoolean accepts only "true" or "false", in any case. Other text such
                // as "1" throws FormatException and aborts the add.
                planInfo.Plan.Enabled = Convert.ToBoolean(t_enabled);
				
				EXMLNode service = root.GetElement("service");
				string serviceName = service.GetAttribute("name");
				// These are the component names the site offers for the requested service. The
				// list is empty if the site has no service of that name.
				ArrayList enabledServiceComponents = GetEnabledServiceComponents(siteInfo, serviceName);
				ArrayList enabledComponents = new ArrayList();
				// The service name itself goes in first, so the site loop below selects that
				// service by name.
				enabledComponents.Add(serviceName);

				EXMLNode[] serviceComponents = service.GetElements("ServiceComponent");
				foreach (EXMLNode serviceComponent in serviceComponents)
				{
					string componentName = serviceComponent.GetAttribute("name");
					string enabled = serviceComponent.GetAttribute("enabled");
					// A component counts only if its enabled attribute is exactly "1" and the site
					// offers it. Example: components A (enabled="1") and B (enabled="0") give
					// [service, A].
					if (enabled == "1" && enabledServiceComponents.Contains(componentName))
					{
						enabledComponents.Add(componentName);
					}
				}

				// Initialize an array of plan config objects to be multishopped out.
                planInfo.ServicePlanConfigs = new ServicePlanConfigInfo[siteInfo.Services.Length];
				int i=0;
                foreach (VirtualServiceInfo serviceInfo in siteInfo.Services)
				{	
					if (enabledComponents.Contains(serviceInfo.Name))
                    {
						int j=0;

                        ServicePlanConfigInfo servicePlanConfigInfo = new ServicePlanConfigInfo();
                        servicePlanConfigInfo.ServicePlanConfig.ServiceID = serviceInfo.VirtualService.ServiceID;
                        // Sized one less than enabledComponents, leaving out the service-name
                        // entry; with [service, A] this array holds one entry.
                        ServiceComponentPlanConfigData[] serviceComponentPlanConfigList = new ServiceComponentPlanConfigData[enabledComponents.Count - 1];
	
						foreach (VirtualServiceComponentData componentData in serviceInfo.VirtualServiceComponents)
						{
							if (enabledComponents.Contains(componentData.Name))
							{

	                            //local hashtable to add to the configs
								Hashtable hashconfig=null;
								
								// The nodes into XML config files
								EXMLNode[] nodes = service.GetElements("ServiceComponent");
								foreach (EXMLNode node in nodes)
								{
									// If several ServiceComponent elements share a name, the last
									// one's properties are used. With no match the config stays
									// null.
									if(node.GetAttribute("name") == componentData.Name)
									{
										hashconfig = getnodehashtable(node);
									}
								}
								
								ServiceComponentPlanConfigData serviceComponentPlanConfigData = new ServiceComponentPlanConfigData();
                                serviceComponentPlanConfigData.ServiceComponentID = componentData.ComponentID;
                                serviceComponentPlanConfigData.Name = componentData.ComponentName;
                                serviceComponentPlanConfigData.Version = componentData.ComponentVersion;
                                serviceComponentPlanConfigData.PlanName = t_name;
    							serviceComponentPlanConfigData.ServiceComponentID = componentData.ServiceComponentID;
								serviceComponentPlanConfigData.ServiceID = componentData.ServiceID;
								serviceComponentPlanConfigData.ServiceName = componentData.ServiceName;
								serviceComponentPlanConfigData.ServiceVersion = componentData.ServiceVersion;
                                serviceComponentPlanConfigData.config = (EDictionary) hashconfig;
								// j advances only for matched components, so the array fills in
								// the site's component order.
								serviceComponentPlanConfigList[j++] = serviceComponentPlanConfigData;
							}
						}
                        servicePlanConfigInfo.ServiceComponentPlanConfigs = serviceComponentPlanConfigList;
                        planInfo.ServiceList[i++] = servicePlanConfigInfo;
					}
				}
				// Add the user template
				Backend.ProvEngine.AddUserTemplate(planInfo as UserPlanInfo);
				
	    	}
	    	catch(Exception e){
	    		// The stack trace is printed and a new Exception with no message is thrown, so the
	    		// original message does not reach the caller.
	    		Console.WriteLine(e.StackTrace.ToString());
    	    	throw new Exception();
    	    }
		}
		
		private void deletetemplate(EXMLNode root){
			
			// Here the name property is read straight from root, not from a generalinfo child.
			string t_name = Operation.GetPropertyValue(root,"name");
			SearchObject sc = new SearchObject();
			sc.AddComparison(new Comparison("Name",t_name));  
			UserPlanInfoList plandeflist = Backend.ProvEngine.GetUserTemplateInfoList(sc);
			ServiceBundle[] bundle = plandeflist.plans;
			foreach(ServiceBundle templatebundle in bundle){				
				PlanDefData templatedata = templatebundle.Data as PlanDefData;
				// The search results are checked again for an exact name match, and only the first
				// such template is deleted.
				if(templatedata.Name == t_name){
					Backend.ProvEngine.DeleteUserTemplate(templatedata.PlanDefID);
					break;
				}
			}
			return;
			
		}

		private Hashtable getnodehashtable(EXMLNode root){
		
			Hashtable hashconfig = new Hashtable();
			object o = new object();

			// Cast all the property values to their actual types as mentioned by
			// the type property in the node tag and place it into the hashtable

			EXMLNode[] childnodes = root.GetElements("property");
			foreach(EXMLNode node in childnodes){
				// The type attribute is lower-cased, so "System.Int32" and "system.int32" both
				// match.
				string proptype = node.GetAttribute("type").ToLower();
			
				switch(proptype)
				{
					case "string": o = Convert.ToString(node.Text);break;
					case "system.double": o = Convert.ToDouble(node.Text);break;
					case "system.boolean": o = Convert.ToBoolean(node.Text);break;
					// "system.int" converts to a 16-bit value, while "system.int32" gives 32 bits.
					case "system.int": o = Convert.ToInt16(node.Text);break;
					case "system.int32": o = Convert.ToInt32(node.Text);break;
					case "system.int64": o = Convert.ToInt64(node.Text);break;
					// Comma-separated text becomes an int array, so "1,2,3" gives {1, 2, 3}. An
					// empty item throws FormatException.
					case "system.int32[]": string[] arrayToken = node.Text.Split(',');
											int[] intAr = new int[arrayToken.Length];
											for(int i=0;i < arrayToken.Length;i++) {
												intAr[i] = Convert.ToInt32(arrayToken[i]);
											}
											o = intAr; break;
				}
			
				// Hashtable.Add throws ArgumentException if two properties share a name.
				hashconfig.Add(node.GetAttribute("name"),o);
			}		        
			return hashconfig;
		}

		private ArrayList GetEnabledServiceComponents(SiteInfo siteInfo, string servicename)
		{
			ArrayList enabledServiceComponents = new ArrayList();
			// Collects the ComponentName of every component of each site service named
			// servicename. A service listed twice contributes its components twice.
			foreach (VirtualServiceInfo serviceInfo in siteInfo.Services)
			{
				if (serviceInfo.Name == servicename)
				{
					foreach (VirtualServiceComponentData componentData in serviceInfo.VirtualServiceComponents)
					{
						enabledServiceComponents.Add(componentData.ComponentName);
					}
				}
			}
			return enabledServiceComponents;
		}
    }
}
