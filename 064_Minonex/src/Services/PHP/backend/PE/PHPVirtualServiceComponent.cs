/*
 * Installs and removes PHP script mappings on a hosted site and on its subdomains, in step with
 * the w3svc component. The constructor chooses a PHPInterface implementation, either a TCP
 * remoting proxy or a local PHPRemoteService. Provision and Destroy take the site index and the
 * subdomain list from imported w3svc members and call AddPHP or DeletePHP for each index. For
 * subdomains they also edit DefaultDoc in the metabase, and for the main site they ask w3svc to
 * add or remove index.php. UpdateItems reacts to a PhpType change by running Destroy with the old
 * value and Provision with the new one.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.DirectoryServices;

using Minonex;
using Minonex.Remoting;
using Minonex.WVH;
// using Minonex.WVH.Locale; (nothing of it is used here)
using Minonex.WVH.ServicePlugin;
using Minonex.Remoting.PHP;
// using Minonex.ControlPanel; (nothing of it is used here)
using Minonex.Lib.Backend;
using Minonex.WVH.ServiceBackendPlugin;

namespace Minonex.Services.PHP.backend.PE
{
	public class PHPServiceComponent : ServiceComponent
	{
		public PHPServiceComponent(ServiceComponentData data, IService service) : base(data)
		{

		}

	}


	public class PHPVirtualServiceComponent : VirtualServiceComponent
	{
		/// <summary>
		/// PhpType is passed to every remote call: 0 selects the CGI binary and any other value
		/// selects the ISAPI DLL.
		/// </summary>
		public PHPVSCConfig config;
		public delegate int UpdateW3svcConfigDelegate( string ConfigValue, string Operation );
        SiteData site;
		private Minonex.Remoting.PHP.PHPInterface mRemoteObject;

		[Import("UpdateW3svcConfig", PluginType.PhysicalService, "w3svc")]
		private UpdateW3svcConfigDelegate UpdateW3svcConfig;

		[Import("Index", "w3svc")]
		private IntProperty IISIndex;

		[Import("SubDomainList", "w3svc")]
		private StringProperty SubDomainList;


		/// <summary>
		/// When the delegate was not imported, the call is skipped without any error.
		/// </summary>
		private void UpdateW3svcConfigCall( string configValue, string Operation )
		{
			if( UpdateW3svcConfig != null )
				UpdateW3svcConfig( configValue, Operation );
		}//Method :UpdateW3svcConfigCall


		/// <summary>
		/// Returns -1 when no index was imported, which Provision and Destroy reject through their
		/// index &gt; 0 checks.
		/// </summary>
		private int GetIISIndex()
		{
			if( IISIndex != null )
				return IISIndex();
			else
				return -1;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="vscData"></param>
		/// <param name="vs"></param>
		/// <param name="site"></param>
		public PHPVirtualServiceComponent(VirtualServiceComponentData vscData, IVirtualService vs, SiteData site) : base(vscData, vs, site)
		{
            // Activator.GetObject only builds a proxy, so an unreachable server shows up on the
            // first AddPHP or DeletePHP call, not here.
            this.site = site;

            if ( Constants.UNIFY_MODE )
            {
      			mRemoteObject = (Minonex.Remoting.PHP.PHPInterface) Activator.GetObject( 
      				typeof(Minonex.Remoting.PHP.PHPInterface), 
      				"tcp://" + vscData.ServerName + ":19638/PHP" ); 
            }
            else
            {
                mRemoteObject = new Minonex.Services.PHP.PHPRemoteService();
            }

		}//Constructor

		[Import("AddedSubDomain", PluginType.PhysicalService, "w3svc" )]
		private void AddedSubDomain(int ind)
		{
			if( ind > 0)
			{
				Minonex.Remoting.PHP.PHPMapping mPM;

				try
				{
					mPM = mRemoteObject.AddPHP( ind, config.PhpType );
				}
				catch ( Exception e )
				{
					throw e;
				}

				// Only Message[0], the ".php" slot's text, is used as the exception message,
				// whichever slot failed.
				if(mPM.Number != 0)
				{
					throw new Exception(mPM.Message[0]);
				}
			}
			else
			{
				string _MSGID_WVH_312D9E5A = 
					String.Format( _("MSGID_WVH_312D9E5A"), ind.ToString() );
				throw new Exception( _MSGID_WVH_312D9E5A );
			}
		}//Method: AddedSubDomain

		public static string _(string str)
		{
			return str;
		}

		[Import("DeletedSubDomain", PluginType.PhysicalService, "w3svc" )]
		private void DeletedSubDomain(int ind)
		{
			if( ind > 0)
			{
				try
				{
					// Only exceptions propagate; the returned Number is not checked here.
					mRemoteObject.DeletePHP( ind, config.PhpType );
				}
				catch ( Exception e )
				{
					throw e;
				}
			}
			else
			{
				string _MSGID_WVH_312D9E5A = 
					String.Format (_("MSGID_WVH_312D9E5A"), ind.ToString());
				throw new Exception( _MSGID_WVH_312D9E5A );
			}
		}//Method: DeletedSubDomain

		[ExecutionTimeout(ExecutionTimeoutType.StandardPhysicalServiceOperation)]
		public override void Provision()
		{
			DirectoryEntry                      mRoot               =   null;

			int mIndex = GetIISIndex();

			// The main site must succeed before any subdomain is processed, since a failure here
			// throws and ends Provision.
			if( mIndex > 0 )
			{
				Minonex.Remoting.PHP.PHPMapping mPM;
				try
				{
					mPM = mRemoteObject.AddPHP( mIndex, config.PhpType );
					UpdateW3svcConfigCall( "index.php", "Add" );
				}
				catch ( Exception e )
				{
					throw e;
				}

				if(mPM.Number != 0)
				{
					throw new Exception( mPM.Message[0] );
				}
			}
			else
			{
				string _MSGID_WVH_312D9E5A = 
					String.Format ( _("MSGID_WVH_312D9E5A"), mIndex.ToString() );
				throw new Exception( _MSGID_WVH_312D9E5A );
			}

			ArrayList mSubDomainIDs = GetSubDomainsList();

			for( int i=0; i<mSubDomainIDs.Count; i++ )
			{
				mIndex = System.Convert.ToInt32( mSubDomainIDs[i].ToString() );
				if( mIndex > 0 )
				{
					Minonex.Remoting.PHP.PHPMapping mPM;
					try
					{
						mPM = mRemoteObject.AddPHP( mIndex, config.PhpType );

						string mWebServer = "IIS://localhost/w3svc/" + mIndex.ToString() + "/ROOT";
						string sTemp;

						try
						{
							mRoot = new DirectoryEntry( mWebServer );

							// Only the first DefaultDoc value is read; example:
							// "default.htm,index.html" is written back as
							// "default.htm,index.html,index.php". A failed DefaultDoc edit only
							// logs a warning, and the mapping result is still checked below.
							PropertyValueCollection pvc = mRoot.Properties["DefaultDoc"];
							sTemp = (string)pvc[0];
							sTemp += (",index.php");

							mRoot.Invoke("Put", new object[]{"DefaultDoc", sTemp});
							mRoot.CommitChanges();
						}
						catch
						{
							ActionLog.Warn( "MSGID_WVH_8E8CF19", new string[0] );
						}
					}
					catch ( Exception e )
					{
						throw e;
					}

					if(mPM.Number != 0)
					{
						throw new Exception( mPM.Message[0] );
					}
				}
				else
				{
					// An invalid subdomain index is logged and skipped rather than aborting the
					// loop.
					ActionLog.Err( "MSGID_WVH_9C0E035", new string[]{ site.Name } );
				}
			}//Subdomain addintion
		}//Method: Provision

		/// <summary>
		/// Errors here are logged rather than thrown. A failure on the main site returns early, so
		/// subdomains are left untouched.
		/// </summary>
		[ExecutionTimeout(ExecutionTimeoutType.ReallyLongPhysicalServiceOperation)]
		public override void Destroy()
		{
			DirectoryEntry                      mRoot               =   null;


			int mIndex = GetIISIndex();
			Minonex.Remoting.PHP.PHPMapping mPM;

			if( mIndex > 0 )
			{
				try
				{
					mPM = mRemoteObject.DeletePHP( mIndex, config.PhpType );
					UpdateW3svcConfigCall( "index.php", "Del" );
				}
				catch ( Exception e )
				{
					ActionLog.Warn( "MSGID_WVH_F15436D", new string[]{ e.Message } );
					return;
				}
			}
			else
			{
				ActionLog.Err( "MSGID_WVH_1E09EE35", new string[]{ mIndex.ToString() } );
				return;
			}

			ArrayList mSubDomainIDs = GetSubDomainsList();

			for( int i=0; i<mSubDomainIDs.Count; i++ )
			{
				mIndex = System.Convert.ToInt32( mSubDomainIDs[i].ToString() );
				if( mIndex > 0 )
				{
					try
					{
						mPM = mRemoteObject.DeletePHP( mIndex, config.PhpType );

						string mWebServer = "IIS://localhost/w3svc/" + mIndex.ToString() + "/ROOT";
						string sTemp;

						try
						{
							mRoot = new DirectoryEntry( mWebServer );

							PropertyValueCollection pvc = mRoot.Properties["DefaultDoc"];
							sTemp = (string)pvc[0];
							// Whitespace is stripped so that the three Replace forms match.
							// Example: "default.htm, index.php,index.html" becomes
							// "default.htm,index.php,index.html", then "default.htm,index.html".
							sTemp = sTemp.Replace (" ", "");
							sTemp = sTemp.Replace ("\t", "");
							if( sTemp.IndexOf( "index.php" ) >= 0 )
							{
								sTemp = sTemp.Replace("index.php,", "");
								sTemp = sTemp.Replace(",index.php", "");
								sTemp = sTemp.Replace("index.php", "");
							}

							mRoot.Invoke("Put", new object[]{"DefaultDoc", sTemp});
							mRoot.CommitChanges();
						}
						catch
						{
							ActionLog.Warn( "MSGID_WVH_17972946", new string[0] );
						}
					}
					catch ( Exception e )
					{
						ActionLog.Err( "MSGID_WVH_11C06374", new string[]{ mIndex.ToString(), e.Message } );
					}

					if(mPM.Number != 0)
					{
						ActionLog.Err( "MSGID_WVH_313588E9" + mIndex.ToString(), new string[0] );
					}
				}
			}
		}//Method :Destroy


		/// <summary>
		/// Update action for updated items
		/// </summary>
		/// <param name="items"></param>
		protected override void UpdateItems(string[] items)
		{
			// A null items array throws here, outside the try below.
			if (items.Length == 0)
			{
				return;
			}

			try
			{
				foreach( string itemName in items )
				{
					// When this runs, config already holds the new PhpType, so the old value is
					// set for Destroy and the new one restored for Provision. Example: new value 0
					// sets 1, Destroy, sets 0, Provision. Any non-zero new value is treated as 1
					// and left as 1. Exceptions from either step are discarded by the empty catch.
					switch (itemName)
					{
						case "PhpType":
							if( config.PhpType == 0 )
							{
								config.PhpType = 1;

								Destroy ();

								config.PhpType = 0;

								Provision ();
							}
							else
							{
								config.PhpType = 0;

								Destroy ();

								config.PhpType = 1;

								Provision ();
							}
							break;
					}
				}
			}
			catch
			{
			}
	
		}//Method UpdateItems

		/// <summary>
		/// Entries are returned untrimmed, for example "12, 15" gives "12" and " 15";
		/// Convert.ToInt32 accepts the leading space. An empty list string gives an empty list, and
		/// SubDomainList is called without a null check.
		/// </summary>
		private ArrayList GetSubDomainsList()
		{
			ArrayList al = new ArrayList();
			string subdomains;
			subdomains = SubDomainList();
			if( subdomains != "" )
			{
				try
				{
					string[] list = subdomains.Split(',');

					for (int i=0; i<list.Length; i++)
					{
						al.Add( list[i] );
					}
				}
				catch( Exception e )
				{
					throw new Exception(e.Message);
				}
			}

			return al;

		}//GetSubDomainsList

        
		
	}//class

}
