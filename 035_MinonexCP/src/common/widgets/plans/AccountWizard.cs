namespace Minonex.CP.common.widgets.plans
{
	using System;
	using System.Collections;
	using Minonex.Lib.DataBase;
	using Minonex.Lib.UI.Wizard;
	using Minonex.WVH;
	using Minonex.CP.Lib;

	/// <summary>
	/// A wizard adding an account (an organization, a reseller) with its administrator: its data ("generalData",
	/// with the template chosen, "currentPlan" the one the services were set from), the administrator
	/// ("adminData"), then the engine's services it gets.
	/// </summary>
	public abstract class AccountWizard : ServiceSelectionWizard
	{
		protected AccountWizard() : base(WizardMode.Add) { }

		protected override Type ServiceType
		{
			get { return typeof(ServiceInfo); }
		}

		protected override void DoSetDefaults(IDictionary defaultValues)
		{
			base.DoSetDefaults(defaultValues);
			defaultValues["generalData"] = new Hashtable();
			defaultValues["adminData"] = new Hashtable();
			defaultValues["currentPlan"] = null;
			if (!Globals.HasServices)
			{
				// Without a service choice every service is given.
				IDictionary selected = new Hashtable();
				foreach (ComponentBundle service in Services)
					selected[string.Format("serviceID{0}", service.ServiceID.ID)] = true;
				defaultValues["servicesData"] = selected;
			}
		}

		/// <summary>The services the engine offers (asked once per run).</summary>
		public override ComponentBundle[] Services
		{
			get { return PlanWizard.EngineServices(GetFromCache, AddToCache); }
		}

		/// <summary>The templates of the account's kind the search finds (null: the engine gave no list).</summary>
		protected abstract PlanDefInfo[] LoadPlans(SearchObject search);

		/// <summary>The enabled templates (asked of the engine once per run).</summary>
		public PlanDefInfo[] EnabledPlans
		{
			get
			{
				PlanDefInfo[] plans = GetFromCache("plansCacheKey") as PlanDefInfo[];
				if (plans == null)
				{
					SearchObject search = new SearchObject();
					search.AddComparison(new Comparison("Enabled", 1));
					plans = LoadPlans(search);
					if (plans == null)
						throw new InternalErrorException(_("MSGID_131"));
					AddToCache("plansCacheKey", plans);
				}
				return plans;
			}
		}

		/// <summary>The template chosen on the first page (null: none).</summary>
		public PlanDefInfo CurrentPlanInfo
		{
			get
			{
				string planName = (Data["generalData"] as IDictionary)["planname"] as string;
				if (planName == null || planName == "")
					return null;
				foreach (PlanDefInfo plan in EnabledPlans)
					if (plan.Plan.Name == planName)
						return plan;
				return null;
			}
		}

		/// <summary>The account's administrator as entered.</summary>
		public UserData AdminData
		{
			get
			{
				IDictionary admin = Data["adminData"] as IDictionary;
				UserData user = new UserData();
				user.FullName = admin["adminname"] as string;
				user.UserName = admin["username"] as string;
				user.Password = admin["password"] as string;
				user.Email = admin["adminemail"] as string;
				user.IsAdmin = true;
				user.Enabled = true;
				return user;
			}
		}
	}
}
