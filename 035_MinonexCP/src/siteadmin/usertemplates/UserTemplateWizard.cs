namespace Minonex.CP.siteadmin.usertemplates
{
	using System;
    using System.Collections;

    using Minonex.Lib.UI;
	using Minonex.Lib.UI.TreeWizard;
	using Minonex.Lib.UI.FormTable;
    
	using Minonex.WVH;
    using Minonex.CP.services;
	using Minonex.CP.Lib;
	using Minonex.CP.common.widgets.plans;

	/// <summary>
	/// Summary description for UserTemplateWizard.
	/// </summary>
	public class UserTemplateWizard : PlanWizard
	{
		#region properties
		/// <summary>
		/// SiteName Property
		/// </summary>
		string _siteName = null;
		#endregion

		#region constructor
		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="siteName">name of site we are selling user plans for</param>
		/// <param name="mode">edit/add/ etc.</param>
		/// <param name="planID">planID of user plan</param>
		public UserTemplateWizard(string siteName, FormTableMode mode, int planID) :
			base(mode, planID)
		{
			// The title is set here, so both the add and edit constructors share it.
			this.Title = this._("MSGID_914");
			this._siteName = siteName;
		}

		/// <summary>
		/// constructor for Add
		/// </summary>
		/// <param name="siteName"></param>
		public UserTemplateWizard(string siteName) : this(siteName, FormTableMode.Add, -1)
		{
		}

		/// <summary>
		/// constructor for Edit
		/// </summary>
		/// <param name="siteName"></param>
		public UserTemplateWizard(string siteName, int planID) :
			this(siteName, FormTableMode.Edit, planID)
		{
		}
		#endregion

		#region override methods
		/// <summary>
		/// override Root() Method
		/// </summary>
		/// <returns></returns>
		protected override TreeNode Root()
		{
			return new WizardTreeRoot("root", null, null);
		}

		/// <summary>
		/// use ServiceType = typeof(VirtualServiceInfo)
		/// </summary>
		protected override Type ServiceType
		{
			get
			{
				return (typeof(VirtualServiceInfo));
			}
		}

		/// <summary>
		/// use PlanInfoType = typeof(UserPlanInfo)
		/// </summary>
		protected override Type PlanInfoType
		{
			get
			{
				return (typeof(UserPlanInfo));
			}
		}

		/// <summary>
		/// LoadPlanInfo
		/// </summary>
		/// <param name="pe"></param>
		/// <param name="planID"></param>
		/// <returns></returns>
		protected override PlanDefInfo LoadPlanInfo(IProvEngineConn pe, int planID)
		{
			// Uses this.PlanID rather than the planID parameter, so the wizard's own plan ID is
			// always the one loaded.
			return pe.GetUserTemplateInfo(new PlanDefKey(this.PlanID));
		}
		#endregion

		#region properties
		/// <summary>
		/// returns the RealSite this plan is being used for
		/// </summary>
		public string SiteName
		{
			get
			{
				return this._siteName;
			}
		}

		/// <summary>
		/// SiteInfo.
		/// </summary>
		public SiteInfo SiteInfo
		{
			get
			{
				// The site lookup is cached in the wizard cache, so the engine is queried once per
				// cache lifetime.
				object o = this.GetFromCache("siteInfoCacheKey");
				if(o != null)
				{
					return (SiteInfo) o;
				}

				IProvEngineConn pec = ConnectionManager.CurrentProvEngine();
				if(pec == null)
				{
					// A missing connection or an unknown site raises an exception instead of
					// returning null, so callers never get null from this property.
					throw new InternalErrorException(this._("MSGID_194"));
				}

				SiteInfo s = (SiteInfo)pec.GetSiteInfo(
					new OUKey(this.SiteName));

				if(s == null)
				{
					throw new InternalErrorException(this._("MSGID_266"));
				}

				this.AddToCache("siteInfoCacheKey", s);

				return (s);
			}
		}

		/// <summary>
		/// UserPlans.
		/// </summary>
		private ServicePlanConfigInfo[] UserPlans
		{
			get
			{
				object t = this.GetFromCache("userSvcPlansCacheKey");
				if(t != null)
				{
					return (ServicePlanConfigInfo[])t;
				}

				// Edit mode only: OrginalPlanInfo holds the plan being edited; its service configs
				// are cached for later reads.
				ServicePlanConfigInfo[] s = OrginalPlanInfo.ServicePlanConfigs;

				this.AddToCache("userSvcPlansCacheKey", s);

				return (s);
			}
		}

		/// <summary>
		/// override Services Property
		/// </summary>
		public override ComponentBundle[] Services
		{
			get
			{
				// In edit mode a service is listed if the plan already uses it or it is currently
				// enabled; in add mode it is listed only if enabled.
				if(this.Mode == FormTableMode.Edit)
				{
					// BugID 4851811:
					// VirtualServices are only available in the SiteCP,
					// so we load the virtual services of the site...
					ServicePlanConfigInfo[] plans = this.UserPlans;
					VirtualServiceInfo[] sitevs = 
						PluginManager.Instance.GetUserProvisionableServices(this.SiteInfo.Services);

					ArrayList ret = new ArrayList();
                    ArrayList usedSvcIDs = new ArrayList();

					//...and organize them, so the VirtualService list gets sorted by the
                    // same order as the plan has ...
					foreach(ServicePlanConfigInfo plan in plans)
					{
                        // Only the IDs are kept, for the Contains check below; output order
                        // follows the site's service list, not the plan.
                        usedSvcIDs.Add(plan.ServiceID.ID);
					}

                    foreach (VirtualServiceInfo vsInfo in sitevs)
                    {
                        // BugID 4894900:
                        // if a virtual service is in site, but not in plan, we don't
                        // add it to the returned virtualservice list
                        if (usedSvcIDs.Contains(vsInfo.ServiceID.ID) ||
                            vsInfo.VirtualService.CurrentStatus)
                        {
                            ret.Add(vsInfo);
                        }
                    }

					// An empty list gives an empty typed array instead of null, so callers can
					// always iterate.
					if(ret.Count == 0)
					{
						return new VirtualServiceInfo[0];
					}
					
					return (VirtualServiceInfo[])ret.ToArray(typeof(VirtualServiceInfo));
				}
				else
				{
					ArrayList sVList = new ArrayList();

					VirtualServiceInfo[] siteVs = 
						PluginManager.Instance.GetUserProvisionableServices(this.SiteInfo.Services);

					foreach (VirtualServiceInfo vsInfo in siteVs)
					{
						if (vsInfo.VirtualService.CurrentStatus)
						{
							sVList.Add(vsInfo);
						}
					}

					if(sVList.Count == 0)
					{
						return new VirtualServiceInfo[0];
					}
					
					return (VirtualServiceInfo[])sVList.ToArray(typeof(VirtualServiceInfo));
				}
			}
		}
		#endregion

		/// <summary>
		/// Represents the root tree node for the Create/Edit User Plan wizard.
		/// </summary>
		internal class WizardTreeRoot : TreeNode
		{
			/// <summary>
			/// Constructor which builds the base TreeNode object in the canonical form.
			/// </summary>
			/// <param name="id">passed up to the TreeNode base class constructor representing
			/// "the Name of this tree node".</param>
			/// <param name="t">passed up to the TreeNode base class constructor representing
			/// "The parent TreeNode object for this tree node"</param>
			/// <param name="data">passed up to the TreeNode base class constructor representing
			/// "The WizardState which handles the session state for this wizard instance."
			/// </param>
			public WizardTreeRoot(string id, TreeNode t, Hashtable data):
				base(id, t, data)
			{
			}

			/// <summary>
			/// Called to initialize the base wizard steps associated with the TreeNode object
			/// which represents the root of the tree of wizard pages.
			/// </summary>
			protected override void InitializeBaseSteps()
			{
                // Step order sets the page order of the wizard: general data, then services, then
                // summary.
                base.AddStep("generalData", typeof(UserTemplateInfoPage));
                base.AddStep("services", typeof(ServicesRootNode));
				base.AddStep("summary", typeof(SummaryWizardPage));
			}
		} // end internal class WizardTreeRoot : TreeNode
	} // end public class UserTemplateWizard : PlanWizard
} // end namespace Minonex.CP.siteadmin.usertemplates


/////////// end file /////////////
