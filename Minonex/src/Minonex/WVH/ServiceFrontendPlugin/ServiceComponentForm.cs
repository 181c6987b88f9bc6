using System;
using System.Collections;
using System.Web.UI;
using Minonex.Lib.UI.I18N;

namespace Minonex.WVH.ServiceFrontendPlugin
{
	/// <summary>
	/// The settings form of a plug-in, placed by the panel in its pages: built for the mode it was made
	/// for (add, edit, overview), filled with the plug-in's defaults when adding, and read/written as
	/// a dictionary of configuration values through Data.
	/// </summary>
	public abstract class ServiceComponentForm : Control, INamingContainer
	{
		/// <summary>The form's modes (several generations of names stand for the same three).</summary>
		public enum Modes
		{
			Create, Edit, Overview,
			CREATE = Create, Add = Create, AddMode = Create, CreateMode = Create, SitePlanCreateMode = Create,
			EDIT = Edit, EditMode = Edit, SitePlanEditMode = Edit,
			OVERVIEW = Overview, OverviewMode = Overview, View = Overview, ViewOnly = Overview,
			SitePlanOverviewMode = Overview, ReadOnly = Overview
		}

		private Modes mode;

		protected ServiceComponentForm(Modes mode)
		{
			this.mode = mode;
		}

		public static string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		public Modes Mode
		{
			get { return mode; }
		}

		/// <summary>Display name of the plug-in the form belongs to.</summary>
		public abstract string ServiceComponentName { get; }

		public abstract ServiceComponentID ServiceComponentID { get; }

		/// <summary>Values a new configuration starts with.</summary>
		public virtual IDictionary LoadDefaultData()
		{
			return new Hashtable();
		}

		protected abstract void PrepareAddForm();
		protected abstract void PrepareEditForm();
		protected abstract void PrepareOverviewForm();

		/// <summary>The configuration values the form holds.</summary>
		protected abstract IDictionary GetData();

		/// <summary>Shows configuration values in the form.</summary>
		protected abstract void SetData(IDictionary data);

		protected override void CreateChildControls()
		{
			switch (mode)
			{
				case Modes.Create:
					PrepareAddForm();
					SetData(LoadDefaultData());
					break;
				case Modes.Edit:
					PrepareEditForm();
					break;
				default:
					PrepareOverviewForm();
					break;
			}
		}

		/// <summary>The form's configuration values; setting it shows the given values.</summary>
		public IDictionary Data
		{
			get
			{
				EnsureChildControls();
				return GetData();
			}
			set
			{
				EnsureChildControls();
				SetData(value);
			}
		}
	}
}
