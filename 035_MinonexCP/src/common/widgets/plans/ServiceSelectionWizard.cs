/*
 * Tracks which services the user enabled and steps through one configuration page for each of them
 * before a summary page, keeping all of its state in the wizard's `Data` dictionary.
 * `DoSetDefaults` seeds the keys. `ResetServicePages` reads each service's enabled flag, stores
 * the indexes of the enabled services, and stores the current page number as the offset where
 * service pages begin. `CurrentServicePage`, `NextServicePage` and `CurrentService` use that
 * offset and index list to choose the next page and the service it configures. A separate pair of
 * helpers keeps objects in the ASP.NET `Cache` under a generated key remembered in `Data`.
 */
namespace Minonex.CP.common.widgets.plans {
	using System;
	using System.Collections;
	using System.Web.Caching;

	using Minonex.Lib.UI.Wizard;
	using Minonex.WVH;

	public abstract class ServiceSelectionWizard :
		Wizard,
		IServiceSelectionWizard	
	{
		private Type _SummaryWizardPage;
		private Type _ServiceConfigWizardPage;

		protected abstract Type ServiceType 
		{
			get;
		}

		public abstract ComponentBundle[] Services 
		{
			get;
		}

		public ServiceSelectionWizard (WizardMode mode)
			: base (mode)
		{
		}

		public Type SummaryWizardPage 
		{
			get 
			{
				return _SummaryWizardPage;
			}
			set
			{
				_SummaryWizardPage = value;
			}
	}
		public Type ServiceConfigWizardPage 
		{
			get 
			{		
				return _ServiceConfigWizardPage;
			}
			set
			{
				_ServiceConfigWizardPage = value;
			}
		}

		protected override void DoSetDefaults (IDictionary defaultValues)
		{
			InitializeServiceSelectionInfo (defaultValues);
		}

		protected virtual void InitializeServiceSelectionInfo (IDictionary defaultValues)
		{
			// Empty defaults let `NextServicePage` and `SelectedServices` work before
			// `ResetServicePages` runs: with a count of 0, the summary page comes next.
			defaultValues ["servicesPages"] = new ArrayList ();
			defaultValues ["servicesPagesCount"] = 0;
			defaultValues ["servicesData"] = new Hashtable ();
			defaultValues ["servicesSettings"] = new Hashtable ();
			defaultValues ["pagesOnStackBeforeServices"] = 0;
		}

		public Type NextServicePage ()
		{
			// With an offset of 3 and two enabled services, pages 4 and 5 give 1 and 2, so the
			// config page follows page 4 and the summary page follows page 5.
			if (CurrentServicePage >= (int) Data ["servicesPagesCount"])
			{
				return SummaryWizardPage;
			}
			else 
			{
				return ServiceConfigWizardPage;
			}
		}

		protected int CurrentServicePage 
		{
			get 
			{			
				// Counts pages past the offset that `ResetServicePages` recorded, so the first
				// service page gives 1.
				return CurrentPageNumber - (int) Data ["pagesOnStackBeforeServices"];
			}
		}

		public ComponentBundle CurrentService
		{
			get 
			{
				ArrayList pagesIndex = Data ["servicesPages"] as ArrayList;
				// Subtracts 1 because the first service page gives 1, which maps to position 0 of
				// the enabled-index list.
				int index = (int) pagesIndex[CurrentServicePage - 1];
				return Services [index];
			}
		}

		public ComponentBundle[] SelectedServices 
		{
			get 
			{
				ArrayList pagesIndex = Data ["servicesPages"] as ArrayList;
				ArrayList selectedServices = new ArrayList ();
				foreach ( int index in pagesIndex)
				{
					selectedServices.Add (Services [index]);
				}
			    // Builds an array whose element type is the subclass's `ServiceType`, so the cast
			    // succeeds only when that type is `ComponentBundle` or derives from it.
			    return (ComponentBundle[]) selectedServices.ToArray (ServiceType);
			}
		}

		public void ResetServicePages ()
		{
			IDictionary servicesEnabled = Data ["servicesData"] as IDictionary;
			IDictionary servicesSettings = Data ["servicesSettings"] as IDictionary;
			ArrayList pagesIndex = new ArrayList ();
			int index = 0;
			foreach (ComponentBundle service in this.Services)
			{
				string id = string.Format ("serviceID{0}", service.ServiceID.ID);
				// The unboxing cast requires a boolean under the "serviceID" plus ID key for every
				// service in `Services`.
				bool enabled = (bool)servicesEnabled [id];
				if (enabled)
				{
					pagesIndex.Add (index);
				}
				else if (servicesSettings != null)
				{
					// Settings of a disabled service are cleared under the raw ID, not under the
					// prefixed key used for the enabled flags.
					servicesSettings [service.ServiceID.ID] = null;
				}
				index++;
			}
			Data ["servicesPages"] = pagesIndex;
			Data ["servicesPagesCount"] = pagesIndex.Count;
			// Must be called on the page just before the first service page, because this number
			// becomes the offset for `CurrentServicePage`.
			Data ["pagesOnStackBeforeServices"] = CurrentPageNumber;
		}
		public object GetFromCache (string key)
		{
			Cache cache = this.Page.Cache;
			string cachedKey = Data [key] as string;
			if (cachedKey != null) 
			{
				object ret = cache.Get (cachedKey);
				if (ret != null)
				{
					return ret;
				}
			}
			return null;
		}
		public void AddToCache (string key, object obj)
		{
			Cache cache = this.Page.Cache;
			string cachedKey = Data [key] as string;
			if (cachedKey == null)
			{
				// The GUID is created once per key and kept in `Data`, so later calls replace the
				// same cache entry.
				cachedKey = System.Guid.NewGuid ().ToString ();
				Data [key] = cachedKey;
			}
			// Absolute expiry of 30 minutes with no sliding renewal; after that, `GetFromCache`
			// returns null and the caller has to add the object again.
			cache.Insert (cachedKey, obj, null, DateTime.Now.AddMinutes (30), new TimeSpan (0));
		}

		#region Overriden properties 
		/// <summary>
		/// Explicit interface member that exposes the base wizard's `Mode`.
		/// </summary>
		Minonex.Lib.UI.Wizard.WizardMode IServiceSelectionWizard.Mode 
		{
			get 
			{
				return Mode;
			}
		}
		#endregion Overriden properties
	}
}
