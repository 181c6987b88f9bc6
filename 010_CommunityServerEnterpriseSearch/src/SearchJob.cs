/*
 * A scheduled task that feeds new content into the search index for each site. The first Execute
 * loads site definitions and the index task types, taken from the task's XML node unless the
 * constructor already supplied them. Every Execute then counts an iteration, and for each site
 * settings ID it builds each task through its (int,int) constructor and passes it to
 * IndexServer.Insert. Optimization happens either with each insert or every optimizeAfter
 * iterations.
 */
using System;
using System.Collections;
using System.Reflection;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Configuration;
using System.Xml;
using System.IO;
using System.Web;
using Valbeto.Tasks;
using CommunityServer.EnterpriseSearch.Components;

namespace CommunityServer.Enterprise.Search
{
	/// <summary>
	/// Handles populating wrapping up all tasks that go on during a search index process
	/// </summary>
	public class SearchJob:Valbeto.Tasks.ITask
	{

		private ArrayList childJobs=null;
		private Hashtable sites = null;
		private int numberOfItemsToIndex=100;
		private bool _debug=true;
		private bool enableAutoOptimization=false;
		private int optimizeAfter=0;
		
		/// <summary>
		/// Counts Execute calls over the job's lifetime. ExecuteTasks uses it for the optimizeAfter
		/// schedule.
		/// </summary>
		private int interations=0;

		/// <summary>
		/// creates a new SearchJob without and xmlnode
		/// </summary>
		public SearchJob()
		{
			if(_debug) Console.WriteLine("Loading the Index Initializer");
			IndexInitializer.Load();
		}
	
		/// <summary>
		/// Creates a new skeleton search job
		/// </summary>
		public SearchJob(int count,bool autoOptimize, int iterations,params Type[] tasks):this()
		{
			// Task types given here fill childJobs, so Execute skips the node's settings and add
			// elements. If none of the types has an (int,int) constructor, childJobs stays null
			// and the node is still read.
			this.optimizeAfter=iterations;
			this.numberOfItemsToIndex=count;
			this.enableAutoOptimization=autoOptimize;
			foreach(Type t in tasks)
			{
				LoadTask(t);
			}
		}
		
		#region ITask
		/// <summary>
		/// Called by the community server runtime to start an intance of the indexing proccess
		/// </summary>
		public void Execute(System.Xml.XmlNode node)
		{
			
			// Site settings are loaded once. A failed load still leaves an empty table, so it is
			// not retried.
			if(sites == null)
				LoadSiteSettings();
			
			if(childJobs == null)
			{
				if ( node != null )
				{
					// The license is validated only on the first run that reads a config node.
					Licensing.ValidateEnterpriseSearchLicense();

					XmlAttribute count=node.Attributes["count"];
					if(count != null)
						this.numberOfItemsToIndex = int.Parse(count.Value);
					
					// Both "optomize" and "optimize" are read, and only the value "true" has any
					// effect. Either one can turn auto-optimization on, and neither can turn it
					// off.
					XmlAttribute autoOptimizeAttribute = node.Attributes["optomize"];
					if(autoOptimizeAttribute != null && autoOptimizeAttribute.Value=="true")
						this.enableAutoOptimization=true;

					XmlAttribute noold = node.Attributes["optimize"];
					if(noold != null && noold.Value=="true")
						this.enableAutoOptimization = bool.Parse(noold.Value);
					
	
					XmlAttribute optimizeHow=node.Attributes["optimizeAfter"];
					if(optimizeHow !=null)
						this.optimizeAfter = int.Parse(optimizeHow.Value);
				}
			
				childJobs = new ArrayList();
				LoadSerachJobs(node);
			}
			// The count is raised before the sites are processed, so the first run is 1. With
			// optimizeAfter at 5, optimization runs on iterations 5, 10, 15 and so on.
			interations++;
			SiteSettingsManager.IterateSiteSettings(new SiteSettingsListIterator( ExecuteTasks ));
		}
	
		
		/// <summary>
		/// Runs the index task for a single settingsID
		/// </summary>
		private void ExecuteTasks( int settingsID)
		{
			// A missing key gives null. A site listed in the config reloads its own settings; any
			// other settings ID gets a fresh context.
			JobSite js = (JobSite)sites[settingsID];
			if(js !=null)
				js.LoadSiteSettings();
			else
				CSContext.Create(settingsID);
			
			IndexServer server = new IndexServer();
			
			// Each stored constructor builds a new task with this site's ID and the item count. A
			// failing task is written to the event log and does not stop the remaining tasks.
			foreach(ConstructorInfo cnstrctr in childJobs)
			{
				try
				{
					IndexTask task = cnstrctr.Invoke(new object[]{settingsID,this.numberOfItemsToIndex}) as IndexTask;
					server.Insert(task,enableAutoOptimization);
				}
				catch(Exception e)
				{
					EventLogs.Write(string.Format("Error in search job task : {0} : {1} ",cnstrctr.Name, e.ToString()),"Search",807,EventType.Error,settingsID);
				}
			}

			// The schedule applies only when optimization is not done per insert. An optimizeAfter
			// of 0 disables it and also keeps the modulo from dividing by zero.
			if(!enableAutoOptimization && this.optimizeAfter>0)
			{
				if(interations%optimizeAfter == 0)
				{
					server.Optimize(settingsID);
				}
			}
		}

		private void LoadSerachJobs(System.Xml.XmlNode node)
		{
			if(node!=null)
			{
				// Only "add" elements with a non-empty type that resolves are loaded; other types
				// are skipped without an error.
				foreach(XmlNode child in node)
				{
					if(child.NodeType != XmlNodeType.Comment && child.Name=="add")
					{
						XmlAttribute typeAtt = child.Attributes["type"];
						if(typeAtt!=null && !Globals.IsNullorEmpty(typeAtt.Value))
						{
							Type handlerType = Type.GetType(typeAtt.Value);
							if(handlerType !=null)
							{
								LoadTask(handlerType);
							}

						}
					}
				}
			}
		}

		private void LoadTask(Type t)
		{
			if(_debug) Console.WriteLine("Loading Task {0}",t.ToString());
			// Types without a public (int,int) constructor are ignored. The constructor is stored
			// instead of an instance, so a fresh task is made for each site on each run.
			ConstructorInfo ci = t.GetConstructor(new Type[]{typeof(int),typeof(int)});
			if(ci!=null)
			{
				if(this.childJobs == null)
					this.childJobs = new ArrayList();
				this.childJobs.Add(ci);
			}
		}


		/// <summary>
		/// Loads up the sites section of the config
		/// </summary>
		private void LoadSiteSettings()
		{
			if(_debug) Console.WriteLine("Loading Site Settings");
			this.sites = new Hashtable();
			try
			{
				// Elements are applied in order. "clear" empties everything added before it, and
				// "remove" drops an entry only if an equal JobSite is already in the list.
				ArrayList tmpSites = new ArrayList();
				XmlNode siteSection = CSConfiguration.GetConfig().GetConfigSection(@"CommunityServer/Sites");
				if(siteSection == null) return;
				
				foreach(XmlNode child in siteSection.ChildNodes)
				{
					switch(child.Name)
					{
						case "add":
							tmpSites.Add(BuildSiteNode(child));
							break;
						case "remove":
							tmpSites.Remove(BuildSiteNode(child));
							break;
						case "clear":
							tmpSites.Clear();
							break;
					}
				}

				foreach(JobSite j in tmpSites)
				{
					j.LoadSiteSettings();
					// Sites are keyed by SettingsID, so a later entry with the same ID replaces an
					// earlier one.
					this.sites[j.SettingsID] = j;
				}
			}
			catch(System.Exception e)
			{
				// The whole inner-exception chain is written to the console, and any sites stored
				// before the failure are kept.
				while(e!=null)
				{
					System.Console.WriteLine("Error in JobProcessor.LoadSiteSettings : " + e.ToString());
					e=e.InnerException;
				} 
			}
		}
		
		private static JobSite BuildSiteNode(System.Xml.XmlNode node)
		{
			// A name with a siteUrl takes precedence over settingsId. An element with neither
			// throws, which LoadSiteSettings catches.
			if(node.Attributes["siteUrl"] != null && node.Attributes["name"]!=null)
				return new JobSite(node.Attributes["name"].Value,node.Attributes["siteUrl"].Value);
			else if(node.Attributes["settingsId"] != null)
				return new JobSite(Globals.SafeInt(node.Attributes["settingsId"].Value,-1));			
			else
				throw new Exception("Error parsing the <sites> section of the communityserver.config");
		}
		
		#endregion
	
	}
	
}
